/*
 * Maps a feedback type name from the JSON key "type" onto the FeedbackType enum.
 */
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class HapticFeedbackArguments
    {
        public enum FeedbackType
        {
            Success,
            Warning,
            Error,
            SelectionChanged,
            Buzz
        }

        [JsonProperty("type")]
        public string TypeStr { get; set; }

        /// <summary>
        /// JsonIgnore keeps the derived value out of serialized output, so only the raw "type"
        /// string is written.
        /// </summary>
        [JsonIgnore]
        public FeedbackType Type
        {
            get
            {
                // Matching ignores case, so "Selection_Changed" gives SelectionChanged; a null
                // TypeStr throws NullReferenceException.
                switch (TypeStr.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case "success":
                        return FeedbackType.Success;

                    case "warning":
                        return FeedbackType.Warning;

                    case "error":
                        return FeedbackType.Error;

                    case "selection_changed":
                        return FeedbackType.SelectionChanged;

                    case "buzz":
                        return FeedbackType.Buzz;

                    // Unknown names fall back to Buzz, which is the same result as an explicit
                    // "buzz".
                    default:
                        return FeedbackType.Buzz;
                }
            }
        }
    }

}
