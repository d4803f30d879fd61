// Stand-in for DirectShowLib (DirectShow for .NET): only the members EasiCamera calls; it reaches no device.
namespace DirectShowLib
{
    /// <summary>
    /// A DirectShow device: its friendly name and its device path.
    /// </summary>
    public class DsDevice
    {
        public DsDevice(string name, string devicePath)
        {
            Name = name;
            DevicePath = devicePath;
        }

        public string Name { get; }

        public string DevicePath { get; }
    }

    /// <summary>
    /// The camera image properties, numbered as in DirectShow.
    /// </summary>
    public enum VideoProcAmpProperty
    {
        Brightness = 0,
        Contrast = 1,
        Saturation = 3,
        Sharpness = 4,
        BacklightCompensation = 8
    }

    /// <summary>
    /// The camera control properties, numbered as in DirectShow.
    /// </summary>
    public enum CameraControlProperty
    {
        Pan = 0,
        Tilt = 1,
        Zoom = 3,
        Exposure = 4,
        Focus = 6
    }
}
