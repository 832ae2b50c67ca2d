namespace TaltaTix.Hope.UI.CardManagement
{
    using System;
    using UnityEngine;

    using TaltaTix.Hope.UserAuthentication;
    using UnityEngine.Assertions;
    using TaltaTix.Utilities.Inspector;

    [CreateAssetMenu(fileName = "CardUIConfig", menuName = "HOPE/CardUIConfig")]
    public class CardUIConfig : ScriptableObject
    {
        [SerializeField]
        private UIConfig[] cardUIConfigs;

        [SerializeField]
        private CardTypeIcon[] cardTypeIcons;

        [SerializeField, NotNull]
        private Sprite regularSizeEmptyCardSprite;

        [SerializeField, NotNull]
        private Sprite largeSizeEmptyCardSprite;

        [Serializable]
        public struct UIConfig {
            public SerializableRarity CardRarity;
            public Sprite MaxCardSprite;
            public CardUIAuraConfig AuraConfig;
        }

        /// <summary>
        /// Returns the first entry whose rarity matches. If none matches, the assert reports it and
        /// a default UIConfig comes back with a null sprite and a default aura config.
        /// </summary>
        public UIConfig GetCardUIConfigByRarity(Rarity cardRarity)
        {
            foreach (var data in cardUIConfigs)
            {
                if (data.CardRarity == cardRarity)
                {
                    return data;
                }
            }
            Debug.Assert(false, $"Cannot find CardUIConfig for this rarity: { cardRarity.GetName() }");
            return default(UIConfig);
        }

        public Sprite GetEmptyCardSprite(CardSpriteSize spriteSize)
        {
            // Every size other than Regular gets the large sprite.
            return (spriteSize == CardSpriteSize.Regular) ? regularSizeEmptyCardSprite : largeSizeEmptyCardSprite;
        }

        public Sprite GetCardTypeIcon(WeaponType weaponType)
        {
            // Icons are matched by WeaponType and the first match wins.
            var config = Array.Find(this.cardTypeIcons, x => x.WeaponType == weaponType);
            Debug.Assert(config != null, "Weapon type icon not exist");
            return config.icon;
        }

        [Serializable]
        public class CardTypeIcon
        {
            public SerializableWeaponType WeaponType;
            public Sprite icon;
        }
    }
}
