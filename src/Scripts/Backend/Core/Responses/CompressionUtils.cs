using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace TaltaTix.Backend
{
    /// <summary>
    /// Unpacks a compressed ("zip" = "1") server result: base64 text of gzip-compressed UTF-8 JSON.
    /// </summary>
    public static class CompressionUtils
    {
        public static string GZipDecompressAsString(string base64)
        {
            using (var input = new MemoryStream(Convert.FromBase64String(base64)))
            using (var gzip = new GZipStream(input, CompressionMode.Decompress))
            using (var reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
