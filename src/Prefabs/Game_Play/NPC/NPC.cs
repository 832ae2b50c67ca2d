/*
 * Enumerates the game's NPCs. Each one has a string ID, localization keys for its name and title,
 * and a resource path for its portrait sprite. Name, title and sprite are resolved on every call
 * through the localization and resource manager singletons, with no caching here. GetNPCData pairs
 * the NPC with an XP figure read from the current player's profile.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UserAuthentication
{
    public class NPC : TAStringEnum<NPC>
    {
        public static readonly NPC Blacksmith = new NPC("Blacksmith", "npc/blacksmith/name",
            "npc/blacksmith/title", "AssetBundles/UI/Common/NPC/NPCBlackSmith");

        public static readonly NPC WeaponMaster = new NPC("WeaponMaster", "npc/weapon-master/name",
            "npc/weapon-master/title", "AssetBundles/UI/Common/NPC/NPCWeaponMaster");

        public static readonly NPC Commander = new NPC("Commander", "npc/commander/name",
            "npc/commander/title", "AssetBundles/UI/Common/NPC/NPCAlysha");
        
        public static readonly NPC Tournament = new NPC("Tournament", "npc/tournament/name",
            "npc/tournament/title", "AssetBundles/UI/Common/NPC/NPCTournament");

        readonly string npcNameLocalizationKey;
        readonly string npcTitleLocalizationKey;
        readonly string assetPath;
        
        public NPC(string id, string name, string title, string path) : base(id)
        {
            npcNameLocalizationKey = name;
            npcTitleLocalizationKey = title;
            assetPath = path;
        }
        
        public string ID
        {
            get
            {
                return this.Value;
            }
        }

        public string GetName()
        {
            return LocalizationManager.Instance.GetLocalizedString(npcNameLocalizationKey);
        }

        public string GetTitle()
        {
            return LocalizationManager.Instance.GetLocalizedString(npcTitleLocalizationKey);
        }

        public Sprite GetSprite()
        {
            return ResourceManager.Instance.LoadAsset<Sprite>(assetPath);
        }

        /// <summary>
        /// Builds a new NPCData on each call, so the XP reflects the profile at that moment.
        /// </summary>
        public NPCData GetNPCData()
        {
            return new NPCData(this, GetXp());
        }

        /// <summary>
        /// WeaponMaster and Blacksmith read their own XP counters from the profile, while Commander
        /// and Tournament have none and return 0. Any other NPC, which the public constructor
        /// allows, logs an assertion and also returns 0.
        /// </summary>
        int GetXp()
        {
            if (this == WeaponMaster)
            {
                return PlayerManagement.CurrentPlayer.Profile.WeaponMasterNpcXp;
            }

            if (this == Blacksmith)
            {
                return PlayerManagement.CurrentPlayer.Profile.BlacksmithNpcXp;
            }

            if (this == Commander || this == Tournament)
            {
                return 0;
            }

            Debug.LogAssertion("NPC not matched with any case");
            return 0;
        }
    }
}
