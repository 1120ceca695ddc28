/*
 * Maps a shutter mode name onto the ShutterMode enum, falling back to WhiteOut.
 */
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ShutterModeArguments
    {
        public enum ShutterMode
        {
            WhiteOut,
            WhiteOutFlash,
            BlackOut
        }

        [JsonProperty("mode")]
        public string ModeStr { get; set; }

        public ShutterMode Mode
        {
            get
            {
                // Matching is exact and case-sensitive, so "White-Out" falls to the default, and a
                // null ModeStr also reaches the default without throwing.
                switch (ModeStr)
                {
                    case "white-out": return ShutterMode.WhiteOut;
                    case "white-out-flash": return ShutterMode.WhiteOutFlash;
                    case "black-out": return ShutterMode.BlackOut;
                    default: return ShutterMode.WhiteOut;
                }
            }
        }
    }
}
