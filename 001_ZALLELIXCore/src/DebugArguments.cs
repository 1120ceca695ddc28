/*
 * Holds an open_fd count, and ToString renders it like "open_fd: 3".
 */
using System;

namespace ZALLELIX.Core
{
    public class DebugArguments
    {
        [Newtonsoft.Json.JsonProperty("open_fd")]
        public Int32 OpenFD { get; set; }

        public override string ToString()
        {
            return "open_fd: " + this.OpenFD;
        }
    }
}
