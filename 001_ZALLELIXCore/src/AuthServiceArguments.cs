/*
 * Maps an authorization action name onto AuthAction and carries an optional force flag.
 */
using System;
using Newtonsoft.Json;

namespace ZALLELIX.Core
{
    public class AuthServiceArguments
    {
        public enum AuthAction
        {
            Invalid,
            LogIn,
            LogOut,
            Refresh,
            GetData,
        }

        /// <summary>
        /// JsonIgnore keeps this out of JSON, so it stays null until code assigns it, and Action
        /// throws NullReferenceException while it is null.
        /// </summary>
        [JsonIgnore]
        public String JsonAction { get; set; }

        /// <summary>
        /// Required.Default lets the key be absent, which leaves the initializer's false in place.
        /// </summary>
        [JsonProperty("force", Required = Required.Default)]
        public bool Force { get; set; } = false;

        [JsonIgnore]
        public AuthAction Action
        {
            get
            {
                // Matching ignores case, so "LogIn" gives LogIn, and unknown names such as
                // "log_in" give Invalid instead of throwing.
                switch (JsonAction.ToLower(System.Globalization.CultureInfo.InvariantCulture))
                {
                    case "login":
                        return AuthAction.LogIn;

                    case "logout":
                        return AuthAction.LogOut;

                    case "refresh":
                        return AuthAction.Refresh;

                    case "get_data":
                        return AuthAction.GetData;

                    default:
                        return AuthAction.Invalid;
                }
            }
        }
    }
}
