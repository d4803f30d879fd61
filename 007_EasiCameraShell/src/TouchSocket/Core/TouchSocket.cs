using System;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.CodeDom.Compiler;

namespace TouchSocket.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class FastSerializableAttribute : Attribute
    {
        public FastSerializableAttribute(Type type, TypeMode typeMode)
        {
            this.Type = type;
            TypeMode = typeMode;
        }

        public FastSerializableAttribute(Type type) : this(type, TypeMode.Self)
        {
        }
         public  System.Type Type { get; }
         public TouchSocket.Core.TypeMode TypeMode { get; }
    }
}
namespace TouchSocket.Core
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    [GeneratedCode("TouchSocket.SourceGenerator", "3.1.18.0")]
    internal class GeneratorPackageAttribute : Attribute
    {
        public GeneratorPackageAttribute()
        {
        }
    }
}
namespace TouchSocket.Core
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    [GeneratedCode("TouchSocket.SourceGenerator", "3.1.18.0")]
    internal class PackageMemberAttribute : Attribute
    {
        public PackageBehavior Behavior { get; set; }

        public int Index { get; set; }

        public Type Converter { get; set; }

        public PackageMemberAttribute()
        {
        }
    }
}
namespace TouchSocket.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    [GeneratedCode("TouchSocket.SourceGenerator", "3.1.18.0")]
    internal sealed class PluginRaiseAttribute : Attribute
    {
        public Type PluginType { get; }
        public PluginRaiseAttribute(Type pluginType)
        {
            PluginType = pluginType;
        }
    }
}
