/*
 * Builds two in-memory assemblies named PresentationCore and PresentationFramework that declare a
 * few WPF types, whose methods do nothing but return their type's default. The runtime is handed
 * them through AssemblyResolve only when it cannot find those assemblies itself. Each is built
 * once, on its first resolve, through Lazy. The static constructor must run before any method
 * naming these types is compiled, which is the only job of Declare.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace EasiCamera.Tests.Communication
{
    /// <summary>
    /// Mono has no WPF. The WPF members that the link code, 009's ReservedValues and IImageService,
    /// ImageHelper's BitmapImageFromFile (a picture of size 0 x 0) and the Lang stand-in name are declared
    /// here, doing nothing (no application), so that those load and run.
    /// </summary>
    internal static class MissingWpf
    {
        private static readonly Lazy<Assembly> PresentationCore = new Lazy<Assembly>(() =>
        {
            var module = Module("PresentationCore");
            var source = module.DefineType("System.Windows.Media.ImageSource", TypeAttributes.Public);
            Method(source, "get_Width", typeof(double), false);
            Method(source, "get_Height", typeof(double), false);
            var cache = module.DefineEnum("System.Windows.Media.Imaging.BitmapCacheOption", TypeAttributes.Public, typeof(int));
            // BitmapImage derives from ImageSource, so ImageSource is finished here to serve as
            // the base type; Width and Height then read 0.
            var image = module.DefineType("System.Windows.Media.Imaging.BitmapImage", TypeAttributes.Public, source.CreateType());
            Method(image, "BeginInit", typeof(void), false);
            Method(image, "EndInit", typeof(void), false);
            // The enum is finished with no members, so it can be used as a parameter type.
            Method(image, "set_CacheOption", typeof(void), false, cache.CreateType());
            Method(image, "set_StreamSource", typeof(void), false, typeof(System.IO.Stream));
            image.CreateType();
            var color = module.DefineType("System.Windows.Media.Color", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType));
            // FromRgb is static and returns the Color being built, so every colour comes back as
            // the all-zero default.
            Method(color, "FromRgb", color, true, typeof(byte), typeof(byte), typeof(byte));
            color.CreateType();
            return module.Assembly;
        });

        private static readonly Lazy<Assembly> PresentationFramework = new Lazy<Assembly>(() =>
        {
            var module = Module("PresentationFramework");
            var state = module.DefineEnum("System.Windows.WindowState", TypeAttributes.Public, typeof(int));
            // get_WindowState returns the default 0, not Minimized (1), so a window never reads as
            // minimized.
            state.DefineLiteral("Minimized", 1);
            var window = module.DefineType("System.Windows.Window", TypeAttributes.Public);
            Method(window, "get_WindowState", state.CreateType(), false);
            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public);
            // For a class type the default is null, so Application.Current is null, as when no
            // application is running.
            Method(application, "get_Current", application, true);
            Method(application, "get_MainWindow", window.CreateType(), false);
            application.CreateType();
            return module.Assembly;
        });

        static MissingWpf()
        {
            // Any other name returns null, so other failed loads fail as usual; the comma matches
            // the exact simple name followed by version or culture parts.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                e.Name.StartsWith("PresentationCore,") ? PresentationCore.Value
                : e.Name.StartsWith("PresentationFramework,") ? PresentationFramework.Value : null;
        }

        /// <summary>
        /// Call before any method that names these types is compiled.
        /// </summary>
        public static void Declare()
        {
        }

        private static ModuleBuilder Module(string name)
        {
            // Run access keeps the assembly in memory only; nothing is saved to disk.
            return AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run).DefineDynamicModule(name);
        }

        /// <summary>
        /// A method that returns the default of its type (nothing for void).
        /// </summary>
        private static void Method(TypeBuilder type, string name, Type result, bool isStatic, params Type[] parameters)
        {
            var il = type.DefineMethod(name, MethodAttributes.Public | (isStatic ? MethodAttributes.Static : 0), result, parameters).GetILGenerator();
            if (result != typeof(void))
            {
                // Locals start zeroed, so loading a fresh local yields 0, false or null for the
                // result type.
                il.Emit(OpCodes.Ldloc, il.DeclareLocal(result));
            }
            il.Emit(OpCodes.Ret);
        }
    }
}
