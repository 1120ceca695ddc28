using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    /// <summary>
    /// Image for a PDF, given by a path in the files folder.
    /// </summary>
    public class PDFItemImageModel
    {
        [JsonProperty("path")]
        public String Path { get; set; }

        [JsonProperty("has_dimensions")]
        public Boolean HasDimensions { get; set; }
    }
}
