/*
 * Describes a share request made of save and pick-path flags, an origin point and an array of
 * payload items. The origin and payload shapes are defined here too, along with
 * ShareMessageArguments, which holds a single content string.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ShareArguments
    {
        [JsonProperty("save")]
        public Boolean Save { get; set; }

        /// <summary>
        /// The JSON key is camel-cased as "pickPath", unlike the snake_case keys elsewhere.
        /// </summary>
        [JsonProperty("pickPath")]
        public Boolean PickPath { get; set; }

        [JsonProperty("origin")]
        public OriginCoordinates Origin { get; set; }

        [JsonProperty("payload")]
        public PayloadArguments [] Payload { get; set; }
    }

    public class OriginCoordinates
    {
        [JsonProperty("x")]
        public float X { get; set; }

        [JsonProperty("y")]
        public float Y { get; set; }
    }

    public class PayloadArguments
    {
        [JsonProperty("content")]
        public String Content { get; set; }

        [JsonProperty("filename")]
        public String Filename { get; set; }

        [JsonProperty("action")]
        public String Action { get; set; }

        /// <summary>
        /// Defaults to an empty string, so a missing "mimetype" key yields "" rather than null.
        /// </summary>
        [JsonProperty("mimetype")]
        public string Mimetype { get; set; } = string.Empty;

        [JsonProperty("remove_path_after_share")]
        public Boolean RemovePathAfterShare { get; set; }
    }

    public class ShareMessageArguments
    {
        [JsonProperty("content")]
        public String Content { get; set; }
    }
}
