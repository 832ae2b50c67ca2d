/*
 * Records one card use for later inspection. The constructor captures the card, the stamina held
 * before paying its cost, the start time and the previous card's ID, and it starts the frame-rate
 * counter. OnCardUsageEnded then fills in the outcome, the end time and the frame-rate figures.
 * Call it at most once, because it sets FPSCollector to null after reading it.
 */
using UnityEngine;
using TaltaTix.Hope.MainGameplay.Model;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities.Performance;
using TrueSync;

namespace TaltaTix.Hope.MainGameplay
{
  public class CardUsageHistory
  {
    public FPSCollector FPSCollector { get; private set; }

    public readonly PlayerBattleCard Card;
    public readonly FP StaminaBeforeConsumption;
    public readonly int ConsumedStamina;
    public readonly float StartTime;
    /// <summary>
    /// Stays null when there was no previous card.
    /// </summary>
    public readonly string PreviousCardID;

    public float EndTime { get; private set; }
    public bool IsSuccess { get; private set; }
    public bool IsBlocked { get; private set; }
    public bool IsDodged { get; private set; }
    public bool IsSpecialAttack { get; private set; }
    public FP FinalDamage { get; private set; }
    public float AverageFPS { get; private set; }
    public float MinFPS { get; private set; }

    private const float fpsInterval = 0.2f;

    public CardUsageHistory(FPSCollector fpsCollector, PlayerBattleCard card, CardUsageHistory previousCard, FP stamina)
    {
      FPSCollector = fpsCollector;
      Card = card;
      StaminaBeforeConsumption = stamina;
      ConsumedStamina = card.BattleStaminaCost;
      // Unscaled time is used, so EndTime minus StartTime is not affected by Time.timeScale.
      StartTime = Time.unscaledTime;
      if (previousCard != null)
      {
        PreviousCardID = previousCard.Card.GameDataID;
      }
      fpsCollector.StartCounter(fpsInterval);
    }

    public void OnCardUsageEnded(BattleHitInfo hitInfo, bool interrupted, bool isSuccessDefense)
    {
      var cardType = Card.GameData.CardType;
      EndTime = Time.unscaledTime;
      // Success depends on the card type. An attack succeeds when it dealt positive damage, a
      // support card when it was not interrupted, and a defense card by the passed flag. An attack
      // with no hit info leaves IsSuccess false.
      Debug.Assert(cardType != CardType.Attack || hitInfo != null, "Attack card missing hit info");
      if (cardType == CardType.Attack && hitInfo != null)
      {
        IsSuccess = hitInfo.FinalDamage > FP.Zero;
        IsBlocked = hitInfo.BlockResult == BattleHitInfo.BlockResultType.Blocked;
        IsDodged = hitInfo.IsDodged;
      }
      else if (cardType == CardType.Support)
      {
        IsSuccess = !interrupted;
      }
      else if (cardType == CardType.Defense)
      {
        IsSuccess = isSuccessDefense;
      }
      // Damage details are copied only when the hit belongs to this same card instance, so a hit
      // from another card leaves FinalDamage and IsSpecialAttack unset.
      if (hitInfo != null && hitInfo.Card == Card)
      {
        IsSpecialAttack = hitInfo.IsSpecialAttack;
        FinalDamage = hitInfo.FinalDamage;
      }
      FPSCollector.StopCounter();
      AverageFPS = (float) FPSCollector.Average;
      MinFPS = FPSCollector.Min;
      FPSCollector = null;
    }
  }
}
