/*
 * Keeps keyboard accessory buttons as title/tag pairs and exposes them to JSON as an array of
 * two-string arrays. ButtonTitles and ButtonTags read the same pairs with the "|" and "||" entries
 * left out, so the two lists stay index-aligned.
 */
using System.Linq;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class KeyboardAccessoryButtonArguments
    {
        /// <summary>
        /// Newtonsoft runs this constructor before applying JSON, so a missing "disable_navigation"
        /// key leaves DisableNavigation true.
        /// </summary>
        public KeyboardAccessoryButtonArguments()
        {
            this.DisableNavigation = true;
        }

        /// <summary>
        /// Starts empty rather than null, so the getters work before JSON sets anything.
        /// </summary>
        public (string, string)[] Buttons { get; private set; } = new (string, string)[0];

        [JsonProperty("disable_navigation")]
        public bool DisableNavigation { get; set; }

        [JsonProperty("keyboard_tag")]
        public string Tag { get; set; }

        [JsonProperty("is_option_list")]
        public bool IsOptionList { get; set; }

        [JsonProperty("buttons")]
        public string[][] JsonButtonList
        {
            get
            {
                string[][] jsonButtons = new string[0][];

                if (Buttons.Length != 0)
                {
                    jsonButtons = new string[Buttons.Length][];
                    for (int i = 0; i < Buttons.Length; i++)
                    {
                        jsonButtons[i] = new string[2];
                        jsonButtons[i][0] = Buttons[i].Item1;
                        jsonButtons[i][1] = Buttons[i].Item2;
                    }
                }

                return jsonButtons;
            }

            set
            {
                // A null value throws here; an inner array of any length other than 2 becomes ("",
                // "") so the indices still match the input.
                if (value.Length != 0)
                {
                    Buttons = new (string, string)[value.Length];
                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i].Length == 2)
                        {
                            // Array elements are variables, so assigning Item1 and Item2 updates
                            // the stored tuples in place.
                            Buttons[i].Item1 = value[i][0];
                            Buttons[i].Item2 = value[i][1];
                        }
                        else
                        {
                            Buttons[i].Item1 = "";
                            Buttons[i].Item2 = "";
                        }
                    }
                }
                else
                {
                    Buttons = new (string, string)[0];
                }
            }
        }

        public string[] ButtonTitles 
        {
            get
            {
                // For example, [["OK","ok"],["|",""],["x"]] gives titles ["OK",""] and tags
                // ["ok",""]; the ("","") entry made from the malformed pair is kept.
                return Buttons.Where(b => b.Item1 != "||" && b.Item1 != "|").Select(b => b.Item1).ToArray();
            }
        }

        public string[] ButtonTags 
        {
            get
            {
                return Buttons.Where(b => b.Item1 != "||" && b.Item1 != "|").Select(b => b.Item2).ToArray();
            }
        }
    }
}
