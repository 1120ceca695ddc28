/*
 * Names a spreadsheet file and lists images for it, each with a path, a row, a column and size
 * limits.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class XlsxEditingArguments
    {
        [JsonProperty("xlsx_file")]
        public String File { get; set; }

        [JsonProperty("images")]
        public XlsxImageArguments[] Images { get; set; }
    }

    public class XlsxImageArguments
    {
        [JsonProperty("path")]
        public String Path { get; set; }

        /// <summary>
        /// Initializers run before Newtonsoft sets the properties, so absent keys keep the values
        /// 4, 1, 60 and 100.
        /// </summary>
        [JsonProperty("row")]
        public Int32 Row { get; set; } = 4;

        [JsonProperty("col")]
        public Int32 Col { get; set; } = 1;

        [JsonProperty("maxwidth")]
        public Int32 MaxWidth { get; set; } = 60;

        [JsonProperty("maxheight")]
        public Int32 MaxHeight { get; set; } = 100;
    }
}
