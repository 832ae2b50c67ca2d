/*
 * String-backed enum of the ten sound type IDs; the private constructor limits the set to the
 * instances declared here.
 */
using System;
using TaltaTix.Utilities;

namespace TaltaTix.Sound.Enum
{
	public class SoundTypeID : TAStringEnum<SoundTypeID>
	{
		private SoundTypeID(string id) : base(id)
		{
        }

		/// <summary>
		/// Returns the base Value string, for example "Footsteps".
		/// </summary>
		public string ID => Value;

		/// <summary>
		/// Its string equals the one used by SoundGroupID.Background, but the two are distinct
		/// types.
		/// </summary>
		public static readonly SoundTypeID Music = new SoundTypeID("Music");
		public static readonly SoundTypeID UIEffect = new SoundTypeID("UIEffect");
		public static readonly SoundTypeID BattleEffect = new SoundTypeID("BattleEffect");
		public static readonly SoundTypeID Ambience = new SoundTypeID("Ambience");
		public static readonly SoundTypeID Footsteps = new SoundTypeID("Footsteps");
		public static readonly SoundTypeID Movement = new SoundTypeID("Movement");
		public static readonly SoundTypeID ArmorEffect = new SoundTypeID("ArmorEffect");
		public static readonly SoundTypeID EmotesEffect = new SoundTypeID("EmotesEffect");
		public static readonly SoundTypeID Voice = new SoundTypeID("Voice");
		public static readonly SoundTypeID Cutscene = new SoundTypeID("Cutscene");

		/// <summary>
		/// Inspector-storable form of the ID. The implicit operators let code assign a SoundTypeID
		/// to it and read one back, as SoundType.TypeID does.
		/// </summary>
		[Serializable]
		public class Serializable : SerializableStringEnum<SoundTypeID>
		{
			public Serializable(TAStringEnum stringEnum) : base(stringEnum)
			{
			}

			public static implicit operator SoundTypeID(Serializable serializable)
			{
				return serializable.ToEnum();
			}

			public static implicit operator Serializable(SoundTypeID id)
			{
				return new Serializable(id);
			}
		}
	}
}
