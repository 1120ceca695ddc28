/*
 * Describes one previewable file by URL, MIME type and title, all mapped from JSON.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class PreviewFile
    {
        [JsonProperty("url")]
        public String Url { get; set; }

        [JsonProperty("mimetype")]
        public String Mimetype { get; set; }

        [JsonProperty("title")]
        public String Title { get; set; }
    }

}
