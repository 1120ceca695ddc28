/*
 * Holds an integer width and height, mapped from the JSON keys "width" and "height".
 */
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ImageOpSize
    {
        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }
    }
}
