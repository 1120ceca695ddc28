/*
 * Reports progress for a request id at a time value, with one size-and-fetched pair for each
 * download.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ProgressArguments
    {
        [JsonProperty("time")]
        public Int64 Time { get; set; }

        [JsonProperty("request_id")]
        public Int32 RequestId { get; set; }

        [JsonProperty("downloads")]
        public ProgressDownload[] Downloads { get; set; }
    }

    public class ProgressDownload
    {
        /// <summary>
        /// These are Int64 fields, so they hold values above Int32.MaxValue (2,147,483,647).
        /// </summary>
        [JsonProperty("size")]
        public Int64 Size { get; set; }

        [JsonProperty("fetched")]
        public Int64 Fetched { get; set; }
    }
}
