/*
 * Holds a HID message with the device's pid and vid, written to JSON under the keys pid, vid and
 * message.
 */
using Newtonsoft.Json;

namespace EasiCameraGuardian_WinForm
{
    [JsonObject]
    public class CameraHidMessageData
    {
        [JsonProperty("pid")]
        public int Pid { get; set; }

        [JsonProperty("vid")]
        public int Vid { get; set; }

        [JsonProperty("message")]
        public HidMessage Message { get; set; }
    }
}
