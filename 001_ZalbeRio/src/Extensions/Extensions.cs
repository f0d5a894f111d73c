using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZalbeRio.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The value under key as a Guid; Guid.Empty when the key is missing or its value does
        /// not parse. Values from a notification arrive as strings.
        /// </summary>
        public static Guid GetGuid(this Dictionary<string, object> parameters, string key)
        {
            if (parameters.TryGetValue(key, out object value) && value != null)
            {
                if (value is Guid guid)
                {
                    return guid;
                }

                if (Guid.TryParse(value.ToString(), out guid))
                {
                    return guid;
                }
            }

            return Guid.Empty;
        }

        public static void WriteFormattedMessageToDebugConsole(this Exception ex, object source)
        {
            Debug.WriteLine($"{source?.GetType().Name}: {ex.GetType().Name}: {ex.Message}");
        }
    }
}
