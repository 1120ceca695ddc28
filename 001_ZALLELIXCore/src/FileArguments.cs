/*
 * Gathers parameters for file operations into one JSON-mapped bag: path, mode, converter,
 * descriptor, data, size and offset, source and destination, an override flag and a depth limit.
 * FileHashArguments pairs a hash type with a list of paths.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class FileArguments
    {
        [JsonProperty("path")]
        public String Path { get; set; }

        [JsonProperty("mode")]
        public String Mode { get; set; }

        [JsonProperty("converter")]
        public String Converter { get; set; }

        [JsonProperty("descriptor")]
        public String Descriptor { get; set; }

        [JsonProperty("data")]
        public String Data { get; set; }

        [JsonProperty("size")]
        public Int32 Size { get; set; }

        [JsonProperty("offset")]
        public Int32 Offset { get; set; }

        [JsonProperty("source")]
        public String Src { get; set; }

        [JsonProperty("destination")]
        public String Dst { get; set; }

        [JsonProperty("override")]
        public Boolean Override { get; set; }

        /// <summary>
        /// The initializer runs before Newtonsoft fills the properties, so a missing "maxdepth" key
        /// leaves 1, while an explicit 0 replaces it.
        /// </summary>
        [JsonProperty("maxdepth")]
        public Int32 Maxdepth { get; set; } = 1;
    }

    public class FileHashArguments
    {
        [JsonProperty("type")]
        public String HashType { get; set; }

        [JsonProperty("paths")]
        public String[] Paths { get; set; }
    }

}
