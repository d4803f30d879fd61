using System.Reflection;
using System.Runtime.CompilerServices;

// LogExtension names the log folder after the product; ECAppInfo reports the file version.
[assembly: AssemblyProduct("EasiCamera")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("EasiCamera.Tests")]
