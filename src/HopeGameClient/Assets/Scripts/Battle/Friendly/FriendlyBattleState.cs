/*
 * Sets up a friendly clan match. It registers for the clan chat's cancel event, disables replays,
 * resets the sync, and connects the Photon peer online. It then passes the match data to the data
 * manager and gameplay manager, joins the match room, and waits for the room to fill before ending
 * the loading overlay. A cancel chat message reports failure through OnFailure, which makes the
 * state abortable. CleanUp unregisters the listener and cleans up the friendly match.
 */
using System.Collections;
using TaltaTix.GameState;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.ErrorTracking;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class FriendlyBattleState : BattleState, IChatMessageListener
    {
        readonly BattleDataManager dataManager;

        Clan clan;

        public FriendlyBattleState(IBattleStateEventHandler eventHandler, BattleDataManager dataManager, BattleSync battleSynchronization)
            : base(eventHandler, battleSynchronization)
        {
            this.dataManager = dataManager;
        }

        protected override StateType StateType
        {
            get { return StateType.FriendlyBattle; }
        }

        public override StateType NextStateType
        {
            get { return StateType.Introduction; }
        }

        protected override void OnStartRoutine()
        {
            GameStateManager.Instance.GoToState(GameStateList.ClanFriendlyMatch);

            // Kept for OnUpdateRoutine and CleanUp; the player must have a clan here, since it is
            // dereferenced without a check.
            clan = Singleton<ClanSystem>.Instance.PlayerClan;
            clan.Chat.RegisterChatListener(this, ChatEvent.Type.CancelFriendlyMatch);

            Singleton<ReplayManager>.Instance.Disable();

            // Online mode and the sync reset come before AutoConnect.
            battleSync.PhotonPeer.SetOnlineMode();
            battleSync.Reset();
            battleSync.PhotonPeer.AutoConnect();
        }

        protected override IEnumerator OnUpdateRoutine()
        {
            Debug.Assert(clan.FriendlyMatch != null && clan.FriendlyMatch.FriendlyMatchData != null, "Something is wrong with FRIENDLY MATCH");

            dataManager.OnMatchFound(clan.FriendlyMatch.FriendlyMatchData);

            MonoSingleton<MainGameplayManager>.Instance.InitMatch(dataManager);

            // The room is joined only after the peer reports it is connected.
            yield return new WaitUntil(() => battleSync.PhotonPeer.IsConnected);

            // Joins or creates the room named by the match data's RoomId.
            battleSync.PhotonPeer.JoinOrCreateRoom(clan.FriendlyMatch.FriendlyMatchData.RoomId);

            yield return new WaitUntil(() => battleSync.PhotonPeer.IsRoomFull());

            Debug.Assert(LoadingOverlay.IsShowing, "Loading overlay should still showing on this friendly match state.");
            // The loading overlay stays up until the room is full.
            LoadingOverlay.LoadingFinish();
        }

        public override void CleanUp()
        {
            // Null when OnStartRoutine never ran; cleanup is skipped then.
            if (clan != null)
            {
                clan.Chat.UnregisterChatListener(this);
                clan.FriendlyMatch.CleanUp();
            }
        }

        public void OnChatMessage(ChatEvent chatMessage)
        {
            Debug.Assert(chatMessage.EventType == ChatEvent.Type.CancelFriendlyMatch, "Incorrect Chat Event subscription, CancelFriendlyMatch");

            // The listener was registered only for CancelFriendlyMatch, so any message here
            // reports the match as cancelled.
            OnFailure(FailReason.FriendlyMatchCancelled, LocalizationKeyExtension.Get("clans/friendly-sparring/match-cancelled-error-message"));
        }
    }
}
