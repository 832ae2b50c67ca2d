/*
 * Defines the three weapon types as string enums, plus a serializable wrapper. Each type ties a
 * display value to an animation weapon set, a short code, name localization keys and a quest
 * objective string.
 */
using System;
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    [Serializable]
    public class SerializableWeaponType : SerializableStringEnum<WeaponType>
    {
        public SerializableWeaponType(TAStringEnum stringEnum) : base(stringEnum) { }
        /// <summary>
        /// Null converts to null in both directions instead of being wrapped.
        /// </summary>
        public static implicit operator WeaponType(SerializableWeaponType serializable) { return serializable != null ? serializable.ToEnum() : null; }
        public static implicit operator SerializableWeaponType(WeaponType nonSerialize) { return nonSerialize != null ? new SerializableWeaponType(nonSerialize) : null; }
    }

    public class WeaponType : TAStringEnum<WeaponType>
    {
        public readonly AnimationWeaponSet WeaponSet;
        /// <summary>
        /// Short code for each type; for example, ls for LongSword.
        /// </summary>
        public readonly string Shorten;
        public readonly string NameLocalizationKey;
        public readonly string SmallNameLocalizationKey;
        /// <summary>
        /// Objective string for each type; for example, weapon_great for GreatWeapon.
        /// </summary>
        public readonly string QuestObjective;

        /// <summary>
        /// GreatWeapon uses the Axe animation set.
        /// </summary>
        public static readonly WeaponType LongSword = new WeaponType("Long Sword", AnimationWeaponSet.LS, "ls", "common/weapon-type-name/long-sword", "common/weapon-type-name/long-sword-small", "weapon_sword");
        public static readonly WeaponType SwordAndShield = new WeaponType("Sword and Shield", AnimationWeaponSet.SAS, "ss", "common/weapon-type-name/sword-and-shield", "common/weapon-type-name/sword-and-shield-small", "weapon_swordShield");
        public static readonly WeaponType GreatWeapon = new WeaponType("Great Weapon", AnimationWeaponSet.Axe, "gw", "common/weapon-type-name/great-weapon", "common/weapon-type-name/great-weapon-small", "weapon_great");

        private WeaponType(string value, AnimationWeaponSet set, string shorten, string nameLocalizationKey, string smallNameLocalizationKey, string questObjective) : base(value)
        {
            WeaponSet = set;
            Shorten = shorten;
            NameLocalizationKey = nameLocalizationKey;
            SmallNameLocalizationKey = smallNameLocalizationKey;
            QuestObjective = questObjective;
        }

        /// <summary>
        /// Resolves the localization key on each call; GetSmallName does the same with the
        /// small-name key.
        /// </summary>
        public string GetName()
        {
            return NameLocalizationKey.Get();
        }

        public string GetSmallName()
        {
            return SmallNameLocalizationKey.Get();
        }

    }
}
