/*
 * Describes one attachment: a path, the name from the JSON key "name" stored as AttachAs, and a
 * MIME type.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ComposeMailAttachment
    {
        [JsonProperty("path")]
        public String Path { get; set; }

        [JsonProperty("name")]
        public String AttachAs { get; set; }

        [JsonProperty("mimetype")]
        public String MimeType { get; set; }
    }
}
