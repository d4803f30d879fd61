namespace EasiCamera.UI
{
    /// <summary>
    /// A behaviour of the slide list that is switched on and off as the sidebar changes mode.
    /// </summary>
    public interface ISlideMonitor
    {
        void SwitchOn();

        void SwitchOff();
    }
}
