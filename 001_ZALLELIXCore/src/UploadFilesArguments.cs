/*
 * Describes an upload request: a method string, path and URL pairs to send, and flags for
 * collecting replies and for sending an MD5 hash.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class UploadFilesArguments
    {
        [JsonProperty("method")]
        public String Method { get; set; }

        [JsonProperty("content")]
        public UploadFilesPayloadArguments [] Content { get; set; }

        [JsonProperty("collect_replies")]
        public Boolean CollectReplies { get; set; }

        [JsonProperty("send_md5_hash")]
        public Boolean SendMD5Hash { get; set; }
    }

    /// <summary>
    /// Pairs a path with the URL from the JSON key "url", stored as UploadUrl.
    /// </summary>
    public class UploadFilesPayloadArguments
    {
        [JsonProperty("path")]
        public String Path { get; set; }

        [JsonProperty("url")]
        public String UploadUrl { get; set; }
    }
}
