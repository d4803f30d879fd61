using System.Runtime.CompilerServices;

// The shell, the services and the screens fill EC's and ECCommands' internal setters.
[assembly: InternalsVisibleTo("EasiCamera")]
[assembly: InternalsVisibleTo("EasiCamera.Business")]
[assembly: InternalsVisibleTo("EasiCamera.UI")]
