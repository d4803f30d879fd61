using Sytazo.Composition;

namespace EasiCamera.Business
{
    /// <summary>
    /// Keeps the software pen as the default pen mode; SmartBoardModule switches it when a smart
    /// board answers.
    /// </summary>
    [Module]
    public class DefaultPenModeModule : IModule
    {
        public void Initialize()
        {
            PenModeProvider.DefaultPenMode = typeof(CameraSoftPenMode);
        }
    }

    /// <summary>
    /// FlatFrog board module: the code has no detection for this board, so it changes nothing.
    /// </summary>
    [Module]
    public class FlatFrogBoardModule : IModule
    {
        public void Initialize()
        {
        }
    }

    /// <summary>
    /// Generation-6 (or compatible) device board module: the code has no detection for this board,
    /// so it changes nothing.
    /// </summary>
    [Module]
    public class Generation6OrCompatibleDeviceBoardModule : IModule
    {
        public void Initialize()
        {
        }
    }
}
