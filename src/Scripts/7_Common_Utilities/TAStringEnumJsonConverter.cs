using System;
using System.Reflection;
using Newtonsoft.Json;

namespace TaltaTix.Utilities
{
    /// <summary>
    /// Reads a string enum from the string the server and the data files use, and writes it back as that string.
    /// </summary>
    public class TAStringEnumJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(TAStringEnum).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            MethodInfo fromString = objectType.GetMethod("FromString", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            return fromString.Invoke(null, new object[] { reader.Value.ToString() });
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((TAStringEnum)value).Value);
        }
    }
}
