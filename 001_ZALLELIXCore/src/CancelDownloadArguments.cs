/*
 * Identifies a download by its integer request_id and carries an error message with it.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class CancelDownloadArguments
    {
        [JsonProperty("request_id")]
        public Int32 RequestId { get; set; }

        [JsonProperty("error_message")]
        public String ErrorMessage { get; set; }
    }
}
