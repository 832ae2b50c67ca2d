/*
 * Applies a tournament's special modes to a battle. These are multipliers for stamina
 * regeneration, damage and support-card efficiency, extra or reduced stamina cost per card type,
 * and a periodic HP reduction handled by HPReducer. Activate applies the modes once per battle,
 * and OnNewRound resets the HP reducer. UpdateTransactionalLogic ticks the reducer only while the
 * controller is active and the BattleController is in a battle round or replay state. CleanUp
 * restores neutral values: multipliers of one, no extra costs and a fresh reducer. The constructor
 * also calls CleanUp.
 */
namespace TaltaTix.Hope.MainGameplay.Tournament {
	using System.Collections.Generic;
	using System.Linq;
	using Battle;
	using Clans.Tournament;
	using Extension;
	using Model;
	using TrueSync;
	using UserAuthentication;
	using Utilities;
	using TaltaTix.Utilities;

	public class TournamentSpecialModeController {
		private bool isActive;

		private HPReducer hpReducer;
		private Dictionary<CardType, int> extraStaminaCostByCardType;

		private readonly StateType[] battleStates = { StateType.BattleRound, StateType.BattleReplay };

		public TournamentSpecialModeController() {
			this.CleanUp(); //Initializes everything
		}

		public FP StaminaRegenRateMultiplier { get; private set; }
		public FP DamageMultiplier { get; private set; }
		public FP SupportEfficiencyMultiplier { get; private set; }

		public void Activate(IEnumerable<TournamentSpecialModeLiveops> modes) {
			UnityEngine.Debug.Assert(!this.isActive,
					"This should not be called more than once in a single battle no matter how many rounds");

			this.ApplySpecialModes(modes);

			this.isActive = true;
		}

		public void OnNewRound() {
			this.hpReducer.Reset();
		}

		public void CleanUp() {
			this.hpReducer = new HPReducer(this);
			this.extraStaminaCostByCardType = new Dictionary<CardType, int>();

			this.isActive = false;

			this.StaminaRegenRateMultiplier = FP.One;
			this.DamageMultiplier = FP.One;
			this.SupportEfficiencyMultiplier = FP.One;
		}

		public void UpdateTransactionalLogic(FP deltaTime) {
			if (!this.isActive || this.IsInBattle() == false) {
				return;
			}

			this.hpReducer.UpdateTransactionalLogic(deltaTime);
		}

		/// <summary>
		/// The value can be negative after a reduce-cost mode. It is 0 for a card type with no
		/// entry.
		/// </summary>
		public int GetExtraStaminaCost(PlayerBattleCard card) {
			return this.GetExtraStaminaCostByCardType(card.GameData.CardType);
		}

		private void ApplySpecialModes(IEnumerable<TournamentSpecialModeLiveops> modes) {
			if (modes == null) {
				return;
			}

			// Only the first successfully applied mode of each type takes effect, and later modes
			// of that type are skipped. A mode that returns false is not recorded, so a later mode
			// of the same type can still apply.
			List<SpecialModeType> appliedSpecialModeTypeList = new List<SpecialModeType>();
			foreach (var liveopsMode in modes) {
				if (appliedSpecialModeTypeList.Contains(liveopsMode.GetGameData().SpecialModeType)) {
					continue;
				}

				bool success = this.ApplySpecialMode(liveopsMode);
				if (success) {
					appliedSpecialModeTypeList.Add(liveopsMode.GetGameData().SpecialModeType);
				}
			}
		}

		private bool ApplySpecialMode(TournamentSpecialModeLiveops mode) {
			bool success = true;
			TournamentSpecialModeData gameData = mode.GetGameData();
			// Multiplier modes overwrite their property with SpecialValue1 as FP. Cost modes add
			// SpecialValue1 as an int to the running cost of a card type.
			if (gameData.SpecialModeType == SpecialModeType.StaminaRegenMultiplier) {
				this.StaminaRegenRateMultiplier = mode.SpecialValue1.ToFP();

			} else if (gameData.SpecialModeType == SpecialModeType.AttackDamageMultiplier) {
				this.DamageMultiplier = mode.SpecialValue1.ToFP();

			} else if (gameData.SpecialModeType == SpecialModeType.ReduceHPAtInterval) {
				this.hpReducer.Activate(mode);

			} else if (gameData.SpecialModeType == SpecialModeType.UnusableCardType) {
				success = false; //Not implemented

			} else if (gameData.SpecialModeType == SpecialModeType.SupportCardEfficiencyMultiplier) {
				this.SupportEfficiencyMultiplier = mode.SpecialValue1.ToFP();

			} else if (gameData.SpecialModeType == SpecialModeType.ExtraStaminaCost) {
				// SpecialValue2 names the card type. If CardType.FromString gives null,
				// AddExtraStaminaCost spreads the amount over every card type.
				this.AddExtraStaminaCost(CardType.FromString(mode.SpecialValue2), mode.SpecialValue1.ToFP().AsInt());

			} else if (gameData.SpecialModeType == SpecialModeType.ReduceStaminaCost) {
				// The same amount negated, so a SpecialValue1 of 2 lowers the card type's cost by
				// 2.
				this.AddExtraStaminaCost(CardType.FromString(mode.SpecialValue2), -mode.SpecialValue1.ToFP().AsInt());

			} else if (gameData.SpecialModeType == SpecialModeType.ExtraStaminaCostAllCard) {
				this.AddExtraStaminaCostAll(mode.SpecialValue1.ToFP().AsInt());

			} else if (gameData.SpecialModeType == SpecialModeType.ExtraCardStaminaAttackCard) {
				this.AddExtraStaminaCostByCardType(CardType.Attack, mode.SpecialValue1.ToFP().AsInt());

			} else if (gameData.SpecialModeType == SpecialModeType.ReduceCardStaminaAttackCard) {
				this.AddExtraStaminaCostByCardType(CardType.Attack, -mode.SpecialValue1.ToFP().AsInt());

			} else {
				// Unknown mode types report failure, so they are never recorded as applied.
				success = false;
			}

			return success;
		}

		/// <summary>
		/// True only while a BattleController exists and its current state is BattleRound or
		/// BattleReplay.
		/// </summary>
		private bool IsInBattle() {
			return MonoSingleton<BattleController>.HasInstance
					&& this.battleStates.Contains(MonoSingleton<BattleController>.Instance.CurrentStateType);
		}

		private void AddExtraStaminaCost(CardType cardType, int extraStaminaCost) {
			if (cardType == null) {
				this.AddExtraStaminaCostAll(extraStaminaCost);
			} else {
				this.AddExtraStaminaCostByCardType(cardType, extraStaminaCost);
			}
		}

		/// <summary>
		/// Adds the amount to every member of CardType.Members, including types that have no entry
		/// yet.
		/// </summary>
		private void AddExtraStaminaCostAll(int extraStaminaCost) {
			foreach (CardType cardType in CardType.Members) {
				this.AddExtraStaminaCostByCardType(cardType, extraStaminaCost);
			}
		}

		private void AddExtraStaminaCostByCardType(CardType cardType, int extraStaminaCost) {
			// Amounts add up across different mode types. ExtraStaminaCost of 2 for Attack plus
			// ExtraCardStaminaAttackCard of 1 leaves Attack at 3.
			this.extraStaminaCostByCardType[cardType] = this.GetExtraStaminaCostByCardType(cardType) + extraStaminaCost;
		}

		private int GetExtraStaminaCostByCardType(CardType cardType) {
			int extraStaminaCost;
			if (!this.extraStaminaCostByCardType.TryGetValue(cardType, out extraStaminaCost)) {
				extraStaminaCost = 0;
			}

			return extraStaminaCost;
		}
	}
}
