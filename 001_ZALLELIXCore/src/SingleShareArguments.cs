using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    /// <summary>
    /// One item to share, with the choice to save it instead.
    /// </summary>
    public class SingleShareArguments : PayloadArguments
    {
        [JsonProperty("save")]
        public Boolean Save { get; set; }
    }
}
