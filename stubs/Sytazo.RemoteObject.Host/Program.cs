// Stand-in for the maker's remote-object host process, which RemoteProcessManager starts: it loads an
// assembly and publishes its [Remote] classes over .NET Remoting IPC until its starter ends.
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

namespace Sytazo.RemoteObject.Host
{
    static class Program
    {
        /// <summary>
        /// args: the hosted assembly's path and the IPC port name.
        /// </summary>
        static void Main(string[] args)
        {
            var assembly = Assembly.LoadFrom(args[0]);
            ChannelServices.RegisterChannel(new IpcChannel(args[1]), false);
            var missing = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("Missing"), AssemblyBuilderAccess.Run)
                .DefineDynamicModule("Missing");
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
                assembly.GetReferencedAssemblies().Any(n => n.FullName == e.Name) ? missing.Assembly : null;
            foreach (var type in assembly.GetTypes())
            {
                if (type.IsDefined(typeof(RemoteAttribute), false))
                {
                    DeclareMissingParameterTypes(missing, type);
                    RemotingConfiguration.RegisterWellKnownServiceType(type, type.FullName, WellKnownObjectMode.Singleton);
                }
            }
            Console.WriteLine(RemoteProcessManager.ReadyLine);
            // Standard input is a pipe from the starter, closed when the starter ends.
            Console.In.ReadToEnd();
        }

        /// <summary>
        /// Remoting tells overloads apart by their parameter types. An assembly that the hosted one names
        /// and that isn't here (WPF under Mono) resolves to the empty missing one, and the parameter
        /// types taken from it are declared there empty; the methods using them can't run.
        /// </summary>
        private static void DeclareMissingParameterTypes(ModuleBuilder missing, Type type)
        {
            foreach (var method in type.GetMethods())
            {
                while (true)
                {
                    try
                    {
                        method.GetParameters();
                        break;
                    }
                    catch (TypeLoadException e)
                    {
                        // A second failure for the same name throws here, as a duplicate type.
                        missing.DefineType(e.TypeName, TypeAttributes.Public).CreateType();
                    }
                }
            }
        }
    }
}
