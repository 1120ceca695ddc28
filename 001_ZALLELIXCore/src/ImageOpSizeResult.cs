/*
 * Wraps an ImageOpSize under the JSON key "result_size" to report a resulting size.
 */
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class ImageOpSizeResult
    {
        [JsonProperty("result_size")]
        public ImageOpSize ResultSize { get; set; }
    }
}
