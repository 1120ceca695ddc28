using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    /// <summary>
    /// Device locale: country, currency and language codes.
    /// </summary>
    public class LocalizationSettingsArguments
    {
        [JsonProperty("country_code")]
        public String CountryCode { get; set; }

        [JsonProperty("currency_code")]
        public String CurrencyCode { get; set; }

        [JsonProperty("language_code")]
        public String LanguageCode { get; set; }
    }
}
