/*
 * Keeps one active SlideMode, switching off the current mode before switching on a new one and
 * ignoring null or the same instance.
 */
namespace EasiCamera.UI
{
    public static class SlideModeManager
    {
        private static SlideMode _currentSlideMonitor;

        public static void SwitchMonitor(SlideMode newMonitor)
        {
            if (newMonitor == null || _currentSlideMonitor != null && _currentSlideMonitor.Equals(newMonitor))
            {
                return;
            }
            _currentSlideMonitor?.SwitchOff();
            newMonitor.SwitchOn();
            _currentSlideMonitor = newMonitor;
        }
    }
}
