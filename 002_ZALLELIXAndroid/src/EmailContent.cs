using System;
using Newtonsoft.Json;

namespace ZALLELIX.Android
{
    /// <summary>
    /// The export.json of a "mail-link://?raw=" package; paths are relative to the unzipped
    /// package folder.
    /// </summary>
    public class EmailContent
    {
        [JsonProperty("subject")]
        public String Subject { get; set; }

        [JsonProperty("body")]
        public EmailBody Body { get; set; }

        [JsonProperty("attachments")]
        public EmailAttachment[] Attachments { get; set; }

        /// <summary>
        /// The mail text is read from the file at Path, as HTML when AsHtml is set.
        /// </summary>
        public class EmailBody
        {
            [JsonProperty("path")]
            public String Path { get; set; }

            [JsonProperty("as_html")]
            public Boolean AsHtml { get; set; }
        }

        public class EmailAttachment
        {
            [JsonProperty("path")]
            public String Path { get; set; }
        }
    }
}
