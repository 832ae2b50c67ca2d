/*
 * String-backed enum of sound group IDs with two fixed values, and its private constructor allows
 * no others outside this class. The nested Serializable wrapper lets a field hold an ID in the
 * inspector and converts implicitly in both directions.
 */
using System;
using TaltaTix.Utilities;

namespace TaltaTix.Sound.Enum
{
	public class SoundGroupID : TAStringEnum<SoundGroupID>
	{
		private SoundGroupID(string id) : base(id)
		{
        }

		public string ID => Value;

		public static readonly SoundGroupID Effect = new SoundGroupID("Snd-fx");
		public static readonly SoundGroupID Background = new SoundGroupID("Music");

		[Serializable]
		public class Serializable : SerializableStringEnum<SoundGroupID>
		{
			public Serializable(TAStringEnum stringEnum) : base(stringEnum)
			{
			}

			public static implicit operator SoundGroupID(Serializable serializable)
			{
				return serializable.ToEnum();
			}

			public static implicit operator Serializable(SoundGroupID id)
			{
				return new Serializable(id);
			}
		}
	}
}
