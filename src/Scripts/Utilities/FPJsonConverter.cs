/*
 * Serializes TrueSync FP values as their raw fixed-point long instead of a decimal, so a value
 * read back is bit-identical to the one written.
 */
using System;
using Newtonsoft.Json;
using TrueSync;

namespace TaltaTix.Hope.Utilities
{
    public class FPJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FP);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Expects a JSON integer token, which Json.NET reads as a long; a float or string
            // token makes this cast throw.
            var value = (long) reader.Value;
            return FP.FromRaw(value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var fp = (FP)value;
            writer.WriteValue(fp._serializedValue);
        }
    }
}
