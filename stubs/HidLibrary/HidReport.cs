// Stand-in for HidLibrary.HidReport: one input report read from a HID device.
namespace HidLibrary
{
    public class HidReport
    {
    }
}
