/*
 * Inspector-authored asset that maps quest levels and quest icon kinds to sprites for quest
 * entries. Lookups scan the serialized arrays in order and return the first match, so any
 * duplicate entry after the first is ignored. A missing entry returns null.
 */
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.Hope.UI.QuestManagement
{
    [CreateAssetMenu(fileName = "QuestElementBackground", menuName = "HOPE/QuestElement")]
    public class QuestUIConfig: ScriptableObject
    {
        [SerializeField]
        private Sprite questCompleteIcon;
        [SerializeField]
        private Sprite questInProgressIcon;

        [SerializeField]
        private Background[] backgrounds;
        [SerializeField]
        private Icon[] icons;

        /// <summary>
        /// Linear scan over backgrounds; returns null when no entry has this level.
        /// </summary>
        public Sprite GetBackground(QuestLevel questLevel)
        {
            foreach (var background in backgrounds)
            {
                if (background.questLevel == questLevel)
                {
                    return background.backgroundImage;
                }
            }

            Debug.Assert(questLevel != QuestLevel.Amazing || (questLevel != QuestLevel.Majestic)
                , string.Format("Cannot find quest element background for this quest level: {0}"
                    , questLevel.ToString()));

            return null;
        }

        /// <summary>
        /// Two-step lookup: first the Icon entry for the icon kind, then the sprite for the level
        /// within its IconSprites. For an icon with sprites for two levels, asking for a third
        /// level yields null and two assertion reports.
        /// </summary>
        public Sprite GetQuestIcon(QuestIcon desiredQuestIcon, QuestLevel questLevel)
        {
            Sprite icon = null;
            foreach (var iconData in icons)
            {
                if(iconData.QuestIcon == desiredQuestIcon)
                {
                    icon = GetIconSprite(questLevel, iconData.IconSprites);
                    // Stops at the first matching icon entry even if its level lookup found
                    // nothing.
                    break;
                }
            }

            Debug.Assert(icon != null, string.Format("Cannot find quest icon for this quest Icon: {0}"
                , desiredQuestIcon.ToString()));
            return icon;
        }

        private Sprite GetIconSprite(QuestLevel questLevel, IconSprite[] iconSprite)
        {
            foreach (var sprite in iconSprite)
            {
                if (sprite.QuestLevel == questLevel)
                {
                    return sprite.IconImage;
                }
            }

            Debug.Assert(false, string.Format("Cannot find quest icon for this Quest Level: {0}"
                , questLevel.ToString()));

            return null;
        }

        public Sprite GetQuestCompleteIcon()
        {
            return questCompleteIcon;
        }
        
        public Sprite GetInProgressIcon()
        {
            return questInProgressIcon;
        }

        /// <summary>
        /// Pairs a quest level with its entry background.
        /// </summary>
        [System.Serializable]
        public struct Background
        {
            public QuestLevel questLevel;
            public Sprite backgroundImage;
        }

        /// <summary>
        /// One icon kind with its sprites for each level.
        /// </summary>
        [System.Serializable]
        public struct Icon
        {
            public QuestIcon QuestIcon;
            public IconSprite[] IconSprites;
        }

        [System.Serializable]
        public struct IconSprite
        {
            public QuestLevel QuestLevel;
            public Sprite IconImage;
        }
    }
}
