/*
 * Lists image paths, a target and an integer quality, all read from JSON.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class MergeImagesArguments
    {
        [JsonProperty("paths")]
        public String[] Paths { get; set; }

        [JsonProperty("target")]
        public String Target { get; set; }

        [JsonProperty("quality")]
        public Int32 Quality { get; set; }
    };
}
