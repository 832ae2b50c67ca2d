/*
 * In-battle HUD that passes gameplay updates to the player and opponent panels, the card panels,
 * the timer and the round and overtime messages. Replay mode is read from ReplayManager on each
 * call. Opponent card updates, selection and deck setup happen only in replay mode. Overtime
 * starts the VFX, the timer mode and a message whose hide is scheduled with a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using TaltaTix.Dialog;
using TaltaTix.Hope.MainGameplay.Controller;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
   public class BattleDialog : BaseDialog
   {
      [TaltaTix.Utilities.ReadOnly] [SerializeField] public CardPanel PlayerCardPanel;
      [TaltaTix.Utilities.ReadOnly] [SerializeField] public CardPanel OpponentCardPanel;

      [SerializeField] private BattleDialogPlayerPanel playerPanel;
      [SerializeField] private BattleDialogPlayerPanel opponentPanel;
      [SerializeField] private BattleDialogGameMessage gameMessage;
      [SerializeField] private TimerPanel timerPanel;
      [SerializeField] private ReplayControllerPanel replayPanel;

      [SerializeField] private RectTransform tournamentScorePanel;
      [SerializeField] private Text tournamentScoreText;

      /// <summary>
      /// Seconds the overtime message stays up before StartOvertime's scheduled hide.
      /// </summary>
      [SerializeField] private float overtimeMessageDuration;

      /// <summary>
      /// The pending hide coroutine, kept so a newer hide can cancel it.
      /// </summary>
      private Coroutine delayHideRoundPanel;

      public override DialogLayer GetDialogLayer
      {
         get
         {
            return DialogLayer.Normal;
         }
      }

      public BattleDialogPlayerPanel PlayerPanel
      {
         get
         {
            return this.playerPanel;
         }
      }

      public BattleDialogPlayerPanel OpponentPanel
      {
         get
         {
            return this.opponentPanel;
         }
      }

      private bool replayMode
      {
         get
         {
            return Singleton<TaltaTix.Hope.Battle.ReplayManager>.Instance.IsReplaying;
         }
      }

      /// <summary>
      /// The round start sound plays for any round, but a message is shown only for rounds 1 to 3.
      /// </summary>
      public void ShowGameMessageRound(int round)
      {
         Singleton<SoundManager>.Instance.Play(SoundIDs.RoundStart.Path, false, 1f);

         switch (round)
         {
            case 1:
               ShowGameMessage(BattleDialogGameMessage.MessageType.Round1);
               break;
            case 2:
               ShowGameMessage(BattleDialogGameMessage.MessageType.Round2);
               break;
            case 3:
               ShowGameMessage(BattleDialogGameMessage.MessageType.Round3);
               break;
            default:
               break;
         }
      }

      /// <summary>
      /// The opponent card panel is shown and hidden together with the replay panel.
      /// </summary>
      public void ShowReplayPanel(bool status)
      {
         this.replayPanel.SetActive(status);
         this.OpponentCardPanel.gameObject.SetActive(status);
      }

      /// <summary>
      /// Ignored while the replay panel is inactive or disabled.
      /// </summary>
      public void SetReplayInteractable(bool status)
      {
         if (this.replayPanel.isActiveAndEnabled)
         {
            this.replayPanel.SetInteractable(status);
         }
      }

      public void InitTimer()
      {
         this.timerPanel.Init();
      }

      public void EnableTimer(bool status)
      {
         this.timerPanel.gameObject.SetActive(status);
      }

      public void ShowGameMessage(BattleDialogGameMessage.MessageType messageType)
      {
         this.gameMessage.Show(messageType);
      }

      public void HideGameMessage()
      {
         this.gameMessage.Hide();
      }

      public void OnCardConsumed(PlayerBattleCard card)
      {
         this.PlayerCardPanel.OnCardConsumed(card);
      }

      public void OnCardConsumedOpponent(PlayerBattleCard card)
      {
         if (!replayMode)
         {
            return;
         }

         this.OpponentCardPanel.OnCardConsumed(card);
      }

      /// <summary>
      /// The player deck is set up with flag true and the enemy deck with flag false, and the enemy
      /// deck only during replay.
      /// </summary>
      public void InitCardDeck()
      {
         this.PlayerCardPanel.InitCards(MainGameplayManager.Instance.PlayerDeckContainer.PlayerDeck, true);
         this.PlayerCardPanel.SetCardHoldersSFX(null);
         if (replayMode)
         {
            this.OpponentCardPanel.InitCards(MainGameplayManager.Instance.PlayerDeckContainer.EnemyDeck, false);
         }
      }

      public void ShowPlayerInfo(PlayerController player, HopeUser user, float staminaMax, int winCount)
      {
         this.PlayerPanel.Init(player, user.Name, staminaMax, winCount);
      }

      public void UpdatePlayerHP(TaltaTix.Hope.MainGameplay.BattleActionTransaction transaction)
      {
         this.PlayerPanel.UpdateHPBars(transaction);
      }

      /// <summary>
      /// Converts TrueSync fixed-point to float. Player stamina goes to both the panel and the card
      /// panel; opponent stamina goes only to its panel.
      /// </summary>
      public void UpdatePlayerStamina(FP value)
      {
         this.PlayerPanel.SetStamina(value.AsFloat());
         this.PlayerCardPanel.OnStaminaUpdate(value.AsFloat());
      }

      public void ShowOpponentInfo(PlayerController player, HopeUser user, float staminaMax, int winCount)
      {
         this.OpponentPanel.Init(player, user.Name, staminaMax, winCount);
      }

      public void UpdateOpponentHP(TaltaTix.Hope.MainGameplay.BattleActionTransaction transaction)
      {
         this.OpponentPanel.UpdateHPBars(transaction);
      }

      public void UpdateOpponentStamina(FP value)
      {
         this.OpponentPanel.SetStamina(value.AsFloat());
      }

      public void SetCardsInteractable(bool status)
      {
         this.PlayerCardPanel.SetInteractable(status);
      }

      public void SetTimerText(string text)
      {
         this.timerPanel.SetText(text);
      }

      public void StartOvertime()
      {
         Singleton<SoundManager>.Instance.Play(SoundIDs.UIOvertime.Path, false, 1f);
         this.OverTimeVFX(true);
         this.timerPanel.StartOvertime();
         this.ShowGameMessage(BattleDialogGameMessage.MessageType.OverTime);
         this.HideGameMessage(this.overtimeMessageDuration);
      }

      public void EndOvertime()
      {
         this.OverTimeVFX(false);
         this.timerPanel.EndOvertime();
      }

      public void SelectCardReplay(string cardID, bool localPlayer)
      {
         if (!replayMode)
         {
            return;
         }

         if (localPlayer)
         {
            this.PlayerCardPanel.SelectByCardID(cardID);
         }
         else
         {
            this.OpponentCardPanel.SelectByCardID(cardID);
         }
      }

      public void SetShowTournamentScore(bool isShow)
      {
         tournamentScorePanel.gameObject.SetActive(isShow);
      }

      public void SetTournamentScore(int score)
      {
         // "N0" adds group separators with no decimals, following the current culture, so 12345
         // becomes "12,345" in English cultures.
         tournamentScoreText.text = score.ToString("N0");
      }

      /// <summary>
      /// Stops any earlier pending hide, so only the latest delay takes effect.
      /// </summary>
      private void HideGameMessage(float delay)
      {
         if(this.delayHideRoundPanel != null)
         {
            StopCoroutine(this.delayHideRoundPanel);
         }
         
         this.delayHideRoundPanel = StartCoroutine(this.HideGameMessageRoutine(delay));
      }

      private IEnumerator HideGameMessageRoutine(float delay)
      {
         yield return new WaitForSeconds(delay);
         this.HideGameMessage();
      }

      private void OverTimeVFX(bool isOverTime)
      {
         this.playerPanel.OvertimeVFX(isOverTime);
         this.opponentPanel.OvertimeVFX(isOverTime);
      }
   }
}
