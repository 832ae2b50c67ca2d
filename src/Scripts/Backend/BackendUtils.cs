/*
 * Small helpers for building request URLs, escaping URI data and making multipart boundaries.
 */
using System.Collections.Generic;
using System.Text;

namespace TaltaTix.Backend
{
    public static class BackendUtils
    {
        public static string EncodeURL(string url, Dictionary<string, object> parameters)
        {
            StringBuilder encodedData = new StringBuilder(64);

            encodedData.Append(url);
            // Example: url "a/b" with {x:1, y:2} gives "a/b?x=1&y=2", while "a?z=0" gives
            // "a?z=0&x=1&y=2". Keys and values are appended unescaped, and an empty dictionary
            // leaves a trailing "?" or "&".
            if (!url.Contains("?"))
            {
                encodedData.Append("?");
            }
            else
            {
                encodedData.Append("&");
            }

            int loop = parameters.Count;
            foreach (var item in parameters)
            {
                encodedData.Append(item.Key);
                encodedData.Append("=");
                encodedData.Append(item.Value);
                --loop;
                if (loop > 0)
                {
                    encodedData.Append("&");
                }
            }

            return encodedData.ToString();
        }

        public static string EscapeUri(string data)
        {
            return System.Uri.EscapeDataString(data);
        }

        public static string Unescapeuri(string data)
        {
            return System.Uri.UnescapeDataString(data);
        }

        public static string GenerateMultipartBoundary()
        {
            // The hex tick count of the local clock makes boundaries differ between calls made at
            // different ticks.
            return string.Format("--------------TABoundary{0:x}", System.DateTime.Now.Ticks);
        }
    }
}
