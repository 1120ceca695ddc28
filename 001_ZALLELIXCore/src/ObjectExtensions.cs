/*
 * Flattens an object into a dictionary that maps JSON paths to invariant-culture strings,
 * optionally snake-casing the keys, then builds form-urlencoded content and its text from that
 * dictionary. The two string methods call ToFormBody, which calls ToKeyValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZALLELIX.Core
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Returns null for a null input, a null-valued leaf or an empty container, so the parent
        /// omits those entries.
        /// </summary>
        public static IDictionary<string, string> ToKeyValue(
            this object metaToken,
            bool convertToSnakeCase = false
        )
        {
            if (metaToken == null)
            {
                return null;
            }

            JToken token = metaToken as JToken;
            if (token == null)
            {
                // Object is not a token, so parse it as one
                return ToKeyValue(JObject.FromObject(metaToken), convertToSnakeCase);
            }

            if (token.HasValues)
            {
                // Process token with children and append to a dictionary
                Dictionary<string, string> contentData = new Dictionary<string, string>();
                foreach (JToken child in token.Children().ToList())
                {
                    // Children are flattened with the flag off; this level converts every key as
                    // it merges them.
                    IDictionary<string, string> childContent = child.ToKeyValue();
                    if (childContent != null)
                    {
                        // Each merge re-keys the earlier entries too, which is harmless because
                        // converted keys hold no capitals; keys that collide after conversion,
                        // such as "fooBar" and "foo_bar", make ToDictionary throw
                        // ArgumentException.
                        contentData = contentData.Concat(childContent)
                            .ToDictionary(
                                k => ToSnakeCase(k.Key, convertToSnakeCase),
                                v => v.Value
                            );
                    }
                }

                return contentData;
            }

            if (!(token is JValue value) || value.Value == null)
            {
                return null;
            }

            // Get value based on its type
            var parsedValue = value.Type == JTokenType.Date
              ? value.ToString("o", System.Globalization.CultureInfo.InvariantCulture)
              : value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Dates were written in the "o" round-trip format above; the key is the full token
            // path, e.g. "address.zipCode" or "tags[1]".
            return new Dictionary<string, string>()
            {
                { ToSnakeCase(token.Path, convertToSnakeCase), parsedValue }
            };
        }

        /// <summary>
        /// Prefixes "_" to each capital after index 0, then lowercases, so "firstName" gives
        /// "first_name", "userID" gives "user_i_d" and "address.ZipCode" gives "address._zip_code".
        /// </summary>
        internal static string ToSnakeCase(string camelCase, bool convertToSnakeCase)
        {
            if (convertToSnakeCase)
            {
                var snakeCaseText =
                    string.Concat(camelCase
                        .Select((x, i) =>
                            i > 0 && char.IsUpper(x) ? "_" + x.ToString() : x.ToString()
                        ));

                return snakeCaseText.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }

            return camelCase;
        }

        public static FormUrlEncodedContent ToFormBody(
            this object contentObject,
            bool convertCamelCaseToSnakeCase = false
        )
        {
            return new FormUrlEncodedContent(contentObject.ToKeyValue(convertCamelCaseToSnakeCase));
        }

        public async static Task<string> ToUrlEncodedStringAsync(
            this object contentObject,
            bool convertCamelCaseToSnakeCase = false
        )
        {
            return await contentObject
                .ToFormBody(convertCamelCaseToSnakeCase)
                .ReadAsStringAsync();
        }

        public static string ToUrlEncodedString(
            this object contentObject,
            bool convertCamelCaseToSnakeCase = false
        )
        {
            // Running on the thread pool keeps the awaits off the caller's synchronization
            // context, so blocking on Result below cannot deadlock on that context.
            var completion = new TaskCompletionSource<string>();
            Task.Run(async () =>
            {
                completion.SetResult(
                    await contentObject.ToUrlEncodedStringAsync(convertCamelCaseToSnakeCase)
                );
            }).ContinueWith(t => completion.TrySetException(t.Exception.InnerExceptions), TaskContinuationOptions.OnlyOnFaulted);
            // The fault continuation sets the exception on the completion source, so Result
            // rethrows it inside an AggregateException instead of waiting forever.
            return completion.Task.Result;
        }
    }
}
