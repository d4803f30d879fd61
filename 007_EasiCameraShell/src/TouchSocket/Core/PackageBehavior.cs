using System.CodeDom.Compiler;

namespace TouchSocket.Core;

[GeneratedCode("TouchSocket.SourceGenerator", "3.1.18.0")]
internal enum PackageBehavior : byte
{
    Ignore,
    Include
}
