/*
 * Converts bools to JSON as 1 or 0. When reading, it accepts strings, integers or real JSON
 * booleans.
 */
using Newtonsoft.Json;
using System;

namespace TaltaTix.Utilities {

    public class BoolJsonConverter : JsonConverter {
        public BoolJsonConverter() {
            
        }

        public override void
        WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            writer.WriteValue((bool)value ? 1 : 0);
        }

        public override object
        ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            bool value = false;
            object readValue = reader.Value;
            // A null token value, such as JSON null, reads as false.
            if (readValue != null) {
                Type readValueType = readValue.GetType();
                if (readValueType == typeof(string)) {
                    // Only the exact string "1" gives true, so "true" or "yes" read as false.
                    value = (readValue.ToString() == "1");
                } else if (readValueType == typeof(System.Int64)) {
                    // Json.NET reads integers as Int64. Any number other than 1, such as 2, gives
                    // false.
                    value = ((Int64)readValue == 1);
                } else if (readValueType == typeof(bool)) {
                    value = (bool)readValue;
                } else {
                    // Other token types, such as floating-point numbers, are rejected.
                    throw new Exception($"Unsupported Type: {readValueType}");
                }
            }
            return value;
        }

        public override bool
        CanConvert(Type objectType) {
            return objectType == typeof(bool);
        }
    }
}
