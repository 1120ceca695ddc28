/*
 * Formats log text and passes it to the MessageListener delegate; while that delegate is null,
 * every message is dropped.
 */
using System;
using System.Collections.Generic;

namespace ZALLELIX.Core
{
    public static class ConsoleMessagesHelper
    {
        public static Action<string> MessageListener;

        public static void PrintMessage(string message)
        {
            var time = DateTime.Now;
            // The time parts are not zero-padded, so 09:05:03.007 prints as "[9:5:3.7]".
            MessageListener?.Invoke($"[{time.Hour}:{time.Minute}:{time.Second}.{time.Millisecond}][MSG]: {message}");
        }

        public static void PrintException(Exception e)
        {
            var time = DateTime.Now;
            MessageListener?.Invoke($"[{ time.Hour}:{ time.Minute}:{ time.Second}.{ time.Millisecond}][EXC]: Exception from {e.Source}: {e.Message}, {e.StackTrace}");
        }

        public static void PrintJson(string title, object jsonObject)
        {
            try
            {
                // Anything other than a Dictionary<string, object> becomes null here, and the
                // foreach then throws into the catch below.
                var d = jsonObject as Dictionary<string, object>;

                string build = "";
                foreach (KeyValuePair<string, object> pair in d)
                {
                    build += $"{pair.Key}: {pair.Value}, ";
                }

                // This line has no timestamp, and the trailing separator stays, as in "[MSG] req {
                // a: 1, b: 2,  }".
                MessageListener?.Invoke($"[MSG] {title} {{ {build} }}");
            }
            catch (Exception e)
            {
                ConsoleMessagesHelper.PrintException(e);
            }
        }
    }
}
