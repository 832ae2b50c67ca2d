/*
 * Turns a quest's location into a navigation action and runs it. The constructor fills a lookup
 * from each handled location to a private handler. ProceedToLocation reads the quest's game data,
 * asserts that its location has an entry, then invokes that handler. The handlers open the
 * inventory dialog, apply a level gate before showing the player's clan or the clan search, or
 * send battles either to the tutorial AI fight or to the regular battle flow.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace TaltaTix.Hope.QuestManagement
{
    public class QuestLocationManager
    {
        /// <summary>
        /// Built once in the constructor and never changed afterwards, so a location with no entry
        /// here cannot be reached.
        /// </summary>
        private Dictionary<QuestLocation, Action> questLocationLookup;

        public QuestLocationManager()
        {
            questLocationLookup = new Dictionary<QuestLocation, Action>()
            {
                {QuestLocation.Battle, ProceedToBattle},
                {QuestLocation.Clan, ProceedToClan},
                {QuestLocation.Inventory, ProceedToInventory},
                {QuestLocation.Tournament, ProceedToTournament}
            };
        }

        public void ProceedToLocation(PlayerQuest playerQuest)
        {
            GameDataQuest questData = playerQuest.GetData();
            QuestLocation questLocation = questData.QuestLocation;

            // The assert only reports the problem; for a location with no entry, the dictionary
            // indexer below still throws KeyNotFoundException.
            Debug.Assert(questLocationLookup.ContainsKey(questLocation), "Cannot find this quest location; " + questLocation);
            questLocationLookup[questLocation]();
        }

        private void ProceedToInventory()
        {
            InventoryDialog inventoryDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<InventoryDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(inventoryDialog);
        }

        private void ProceedToClan()
        {
            // Level gate: a level 4 player with ClanUnlockLevel 5 gets a localized error whose
            // format string receives 5, and no clan dialog opens.
            if (CurrentPlayer.Profile.Level < Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.ClanUnlockLevel)
            {
                string title = "clans/common/error/not-enough-level-to-participate-in-clan-activity/title".Get(null, true);
                string message = string.Format("clans/common/error/not-enough-level-to-participate-in-clan-activity/message".Get(null, true), Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.ClanUnlockLevel);
                HopeDialogHelper.ShowMessage(title, message, null);
                return;
            }

            // Players who already have a clan get ClanDialog with a null Clan argument; players
            // without one are sent to clan search instead.
            if (Singleton<ClanSystem>.Instance.PlayerClan != null)
            {
                ClanDialog.Show((Clan)null);
            }
            else
            {
                ClansSearchDialog clansSearchDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ClansSearchDialog>();
                MonoSingleton<DialogManager>.Instance.ShowDialog(clansSearchDialog);
            }
        }

        private void ProceedToBattle()
        {
            // The tutorial decides whether this battle is the scripted AI fight; otherwise the
            // normal battle flow starts.
            if (MonoSingleton<TutorialManager>.Instance.ShouldBattleWithAI())
            {
                MonoSingleton<TutorialManager>.Instance.BattleWithAI();
            }
            else
            {
                MonoSingleton<BattleController>.Instance.StartBattleFlow();
            }
        }

        private void ProceedToTournament()
        {
            
        }
    }
}
