// Stand-in for the maker's modified WPFMediaKit (camera capture over DirectShow): only the members EasiCamera calls.
namespace WPFMediaKit
{
    /// <summary>
    /// The range a camera reports for a property.
    /// </summary>
    public class CameraControlRangeParameter
    {
        public int MinValue { get; set; }

        public int MaxValue { get; set; }
    }
}

namespace WPFMediaKit.DirectShow.MediaPlayers
{
    /// <summary>
    /// How a value is given to the camera: as a manual setting, once, or as a vendor's own value.
    /// </summary>
    public enum InputValueType
    {
        Manual,
        SetOnce,
        String,
        Custom
    }
}
