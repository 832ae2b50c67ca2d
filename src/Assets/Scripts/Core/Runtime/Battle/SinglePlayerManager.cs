/*
 * Sets up offline matches against the AI. GetMatchmakingData fills MatchmakingData with fixed room
 * and opponent GUIDs, the player's profile, cards and equipment, and an AI profile, cards and
 * equipment chosen by the current tutorial checkpoint. InitBattleData then initialises the scene's
 * local SinglePlayerController and spawns the AI's controller from the TrueSync player prefab.
 * Activate sets IsActive and CleanUp clears it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Battle
{
	public class SinglePlayerManager : TaltaTix.Utilities.Singleton<SinglePlayerManager>
    {
        public bool IsActive { get; private set; }

        // String GUIDs must be valid GUID values
        private const string roomGUID = "ecf956ac-4c1b-4057-9e2c-e7dd939ebdd4";

        private const string aiGUID = "56aeecb0-053e-4a7a-abd4-96a262d6e73a";

        /// <summary>
        /// Maps the tutorial checkpoint to an AI data ID: the four listed tutorial checkpoints use
        /// 1, and None uses 3. Any other checkpoint fails the assert, and the indexer then throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<TutorialCheckpoint, int> tutorialAIMapping = new System.Collections.Generic.Dictionary<TutorialCheckpoint, int>()
        {
            { TutorialCheckpoint.CombatStart, 1 },
            { TutorialCheckpoint.Quest1StartBattle, 1 },
            { TutorialCheckpoint.CombatComplete, 1 },
            { TutorialCheckpoint.Quest1CompleteBattle, 1 },
            { TutorialCheckpoint.None, 3 },
        };
        /// <summary>
        /// A one-shot flag. When set, the next GetMatchmakingData gives the AI the player's PVP
        /// rating instead of its own, then clears the flag.
        /// </summary>
        private bool forcePlayerPVPRating;

        public void Activate()
        {
            IsActive = true;
        }

        public MatchmakingData GetMatchmakingData()
        {
            MatchmakingData data = new MatchmakingData();

            data.PlayerId = CurrentPlayer.Profile.PlayerId;
            data.OpponentId = aiGUID;
            data.RoomId = roomGUID;

            data.Data = new Dictionary<string, MatchmakingUserData>();
            data.Data[data.PlayerId] = new MatchmakingUserData();
            data.Data[data.PlayerId].User = CurrentPlayer.Profile;

            string opponentGender = "ch_gender_m";
            // In the initial battle tutorial, the player gets the tutorial card set and the
            // opponent's gender becomes "minion" instead of "ch_gender_m".
            if (MonoSingleton<TutorialManager>.Instance.IsInitialBattleTutorial())
            {
                data.Data[data.PlayerId].Cards = GameAuthentication<PlayerData,GameData>.Instance.GameData.GetTutorialCards();
                opponentGender = "minion";
            }
            else
            {
                data.Data[data.PlayerId].Cards = CurrentPlayer.CardManager.Inventory.GetPresetCards(CurrentPlayer.PresetManager.ActivePresetID).ToList();
            }
            data.Data[data.PlayerId].Equipments = CurrentPlayer.EquipmentManager.GetActivePreset().GetPlayerEquipments().ToList();

            Debug.AssertFormat(tutorialAIMapping.ContainsKey(MonoSingleton<TutorialManager>.Instance.Checkpoint), "AI mapping for tutorial checkpoint does not exist: {0}", MonoSingleton<TutorialManager>.Instance.Checkpoint);
            int aiId = tutorialAIMapping[MonoSingleton<TutorialManager>.Instance.Checkpoint];
            AIEquipment aiEquipment = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetAIEquipmentDataByID(aiId);

            data.Data[data.OpponentId] = new MatchmakingUserData();
            data.Data[data.OpponentId].User = new HopeUser();
            data.Data[data.OpponentId].User.SetGender(opponentGender);
            // Level, name and PVP rating come from the AI equipment entry for aiId; the cards and
            // equipment come from the same ID.
            data.Data[data.OpponentId].User.SetLevel((int)aiEquipment.Level);
            data.Data[data.OpponentId].User.SetName(aiEquipment.Name);
            if (forcePlayerPVPRating)
            {
                data.Data[data.OpponentId].User.SetPVPRating((int)CurrentPlayer.Data.User.PVPRating);
                forcePlayerPVPRating = false;
            }
            else
            {
                data.Data[data.OpponentId].User.SetPVPRating((int)aiEquipment.PVPRating);
            }
            data.Data[data.OpponentId].Cards = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetAICardsByID(aiId);
            data.Data[data.OpponentId].Equipments = GameAuthentication<PlayerData, GameData>.Instance.GameData.GetAIEquipmentsByID(aiId);

            return data;
        }

        /// <summary>
        /// The local controller must already exist in the scene. The remote one is instantiated
        /// from the single prefab the assert expects and initialised with (true, true), where the
        /// local one gets (false, false).
        /// </summary>
        public void InitBattleData(BattleGameplayHolder gameplayHolder)
        {
            // Local
            SinglePlayerController local = GameObject.FindObjectOfType<SinglePlayerController>();
            local.Initialize(false, false);

            // Remote
            GameObject[] prefabs = gameplayHolder.TrueSyncManager.playerPrefabs;
            Debug.Assert(prefabs.Length == 1, "Player Prefabs is incorrect");
            GameObject aiGo = GameObject.Instantiate(prefabs[0]);
            SinglePlayerController ai = aiGo.GetComponent<SinglePlayerController>();
            ai.Initialize(true, true);
        }

        public void CleanUp()
        {
            IsActive = false;
        }

        /// <summary>
        /// Moves every card with the given ID to index 3 and keeps the others in order. For
        /// example, [X, A, B, C, D] with X returns [A, B, C, X, D]. Insert throws
        /// ArgumentOutOfRangeException unless at least three other cards exist. With several
        /// matches, each later one lands before the earlier ones.
        /// </summary>
        private List<PlayerCard> GetSpecificCardAsFirstInDeck(List<PlayerCard> cards, string cardId)
        {
            List<PlayerCard> constructedReorderCards = new List<PlayerCard>();
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].GameDataID != cardId)
                {
                    constructedReorderCards.Add(cards[i]);
                }
            }
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i].GameDataID == cardId)
                {
                    constructedReorderCards.Insert(3, cards[i]);
                }
            }
            return constructedReorderCards;
        }
    }
}
