/*
 * Pairs an integer index with an array of PreviewFile entries, both read from JSON.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class PreviewFilesArguments
    {
        [JsonProperty("index")]
        public Int32 Index { get; set; }

        [JsonProperty("files")]
        public PreviewFile[] Files { get; set; }
    }

}
