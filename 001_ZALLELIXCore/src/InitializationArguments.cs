/*
 * Internal type that holds one message string read from the JSON key "message".
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    class InitializationArguments
    {
        [JsonProperty("message")]
        public String Message { get; set; }
    }
}
