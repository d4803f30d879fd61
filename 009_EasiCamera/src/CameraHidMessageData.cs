/*
 * JSON shape pairing a device's pid and vid integers with a HidMessage, under lowercase keys.
 */
using Newtonsoft.Json;

namespace EasiCamera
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
