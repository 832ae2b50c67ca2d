// Reads and writes a TrueSync FP that game data carries as a decimal number in a string (e.g. "1.5").
using System;
using System.Globalization;
using Newtonsoft.Json;
using TrueSync;

namespace TaltaTix.Hope.Utilities
{
    /// <summary>
    /// Reads either a string or a plain JSON number, but always writes a string.
    /// </summary>
    public class StringFPConverter : JsonConverter
    {
        /// <summary>
        /// The raw value is the number times 2^32; for example, 1.5 gives raw 6442450944.
        /// </summary>
        private const decimal RawOne = 4294967296m;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FP);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.TokenType == JsonToken.String
                ? decimal.Parse((string) reader.Value, NumberStyles.Float, CultureInfo.InvariantCulture)
                : Convert.ToDecimal(reader.Value, CultureInfo.InvariantCulture);
            // Rounded to the nearest raw step; exact halves go to the even neighbour under decimal
            // Math.Round.
            return FP.FromRaw((long) Math.Round(value * RawOne));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var fp = (FP) value;
            // Rounded to ten decimals and printed without trailing zeros; for example, raw
            // 6442450944 writes "1.5".
            var number = Math.Round(fp.RawValue / RawOne, 10);
            writer.WriteValue(number.ToString("0.##########", CultureInfo.InvariantCulture));
        }
    }
}
