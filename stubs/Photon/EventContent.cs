// Stand-in for Photon's typed serialisation of event content (part of Photon PUN 1.x): the types Photon can
// send (null, bool, byte, short, int, long, float, double, string, arrays of these and object[]) are written
// as {"type": ..., "value": ...} so that the receiver gets the same .NET type back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

internal static class EventContent
{
    private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>
    {
        { "bool", typeof(bool) },
        { "byte", typeof(byte) },
        { "short", typeof(short) },
        { "int", typeof(int) },
        { "long", typeof(long) },
        { "float", typeof(float) },
        { "double", typeof(double) },
        { "string", typeof(string) }
    };

    public static JsonNode Write(object content)
    {
        if (content == null)
        {
            return new JsonObject { ["type"] = "null" };
        }
        if (content is object[] items)
        {
            return new JsonObject { ["type"] = "object[]", ["value"] = new JsonArray(items.Select(Write).ToArray()) };
        }
        var type = content.GetType();
        var element = type.IsArray ? type.GetElementType() : type;
        var name = types.FirstOrDefault(t => t.Value == element).Key;
        if (name == null)
        {
            throw new NotSupportedException("Photon cannot serialise " + type);
        }
        return new JsonObject
        {
            ["type"] = type.IsArray ? name + "[]" : name,
            ["value"] = JsonSerializer.SerializeToNode(content, type)
        };
    }

    public static object Read(JsonElement node)
    {
        var name = node.GetProperty("type").GetString();
        if (name == "null")
        {
            return null;
        }
        var value = node.GetProperty("value");
        if (name == "object[]")
        {
            return value.EnumerateArray().Select(Read).ToArray();
        }
        var isArray = name.EndsWith("[]", StringComparison.Ordinal);
        if (!types.TryGetValue(isArray ? name.Substring(0, name.Length - 2) : name, out var element))
        {
            throw new NotSupportedException("Photon cannot deserialise " + name);
        }
        return value.Deserialize(isArray ? element.MakeArrayType() : element);
    }
}
