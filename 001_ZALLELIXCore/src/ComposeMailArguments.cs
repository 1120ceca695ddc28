/*
 * Gathers mail draft fields from JSON: recipients held as a single string, subject, body, the
 * "html" flag and an array of ComposeMailAttachment entries.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ComposeMailArguments
    {
        [JsonProperty("recipients")]
        public String Recipients { get; set; }

        [JsonProperty("subject")]
        public String Subject { get; set; }

        [JsonProperty("body")]
        public String Body { get; set; }

        [JsonProperty("html")]
        public Boolean IsHtml { get; set; }

        [JsonProperty("attachments")]
        public ComposeMailAttachment[] Attachments { get; set; }
    }
}
