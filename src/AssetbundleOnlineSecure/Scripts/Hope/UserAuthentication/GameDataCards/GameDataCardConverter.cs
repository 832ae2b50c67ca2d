/*
 * Converts GameDataCard to and from JSON as a flat object with string values. Reading hands the
 * whole map to the card's constructor. Writing emits the card's stored raw map rather than its
 * properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TaltaTix.Utilities;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UserAuthentication
{
	public class GameDataCardConverter : JsonConverter
	{
		public GameDataCardConverter()
		{
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(GameDataCard);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// The reader must be at a JSON object whose values can be read as strings; the
			// constructor then fills the typed properties from this map.
			Dictionary<string, string> rawDataDict = serializer.Deserialize<Dictionary<string, string>>(reader);
			return new GameDataCard(rawDataDict, serializer);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			GameDataCard gameDataCard = value as GameDataCard;
			// Serializes RawDataDict as it is, so edits made to the typed properties are not
			// reflected in the output.
			serializer.Serialize(writer, gameDataCard.RawDataDict);
		}
	}
}
