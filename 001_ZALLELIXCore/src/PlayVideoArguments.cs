/*
 * Names a video by id within a context; Valid is true only when both strings are non-null and
 * non-empty.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class PlayVideoArguments
    {
        [JsonProperty("context")]
        public String Context { get; set; }

        [JsonProperty("video_id")]
        public String VideoId { get; set; }

        public Boolean Valid { get { return !(string.IsNullOrEmpty(Context) || string.IsNullOrEmpty(VideoId)); } }
    }
}
