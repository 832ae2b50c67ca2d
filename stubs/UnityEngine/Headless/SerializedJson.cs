// Stand-in for Unity's asset deserialiser, for ScriptableObjects kept as JSON under the Resources folder: sets the
// serialized fields (public and [SerializeField], inherited too) by their serialized names or a
// [FormerlySerializedAs] name. Handles numbers, bools, strings, enums (name or number), structs such as Vector3 or
// Color (by field names), nested [Serializable] classes, arrays and List<>. A Unity object reference given as a
// string is loaded with Resources.Load; other references stay null and get placeholders like scene data.
// Uses System.Text.Json (the game sets Newtonsoft's global defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Serialization;

namespace UnityEngine.Headless
{
    public static class SerializedJson
    {
        public static void Populate(object target, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                PopulateObject(target, doc.RootElement);
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            if (type.IsValueType)
            {
                return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField), true));
            }
            return Placeholders.SerializedFields(type);
        }

        private static void PopulateObject(object target, JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            FieldInfo[] fields = Fields(target.GetType()).ToArray();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                FieldInfo field = fields.FirstOrDefault(f => f.Name == property.Name)
                    ?? fields.FirstOrDefault(f => f.GetCustomAttributes<FormerlySerializedAsAttribute>().Any(a => a.oldName == property.Name));
                if (field == null)
                {
                    continue;
                }
                try
                {
                    field.SetValue(target, Read(property.Value, field.FieldType, field.GetValue(target)));
                }
                catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is ArgumentException)
                {
                    Debug.LogWarning("Resources: field " + target.GetType().Name + "." + field.Name + " could not be read: " + e.Message);
                }
            }
        }

        private static object Read(JsonElement e, Type type, object existing)
        {
            if (e.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            }
            if (type == typeof(bool))
            {
                return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            }
            if (type.IsEnum)
            {
                if (e.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(type, e.GetString(), true);
                }
                return Enum.ToObject(type, e.GetInt64());
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                string text = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), type) : null;
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                List<object> items = e.EnumerateArray().Select(item => Read(item, element, null)).ToList();
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(Read(item, element, null));
                }
                return list;
            }
            if (type.IsValueType)
            {
                object boxed = existing ?? Activator.CreateInstance(type);
                PopulateObject(boxed, e);
                return boxed;
            }
            if (Placeholders.IsSerializableClass(type))
            {
                object value = existing ?? Placeholders.CreateSerializable(type);
                PopulateObject(value, e);
                return value;
            }
            return existing;
        }
    }
}
