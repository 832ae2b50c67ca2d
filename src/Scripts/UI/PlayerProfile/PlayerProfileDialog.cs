/*
 * Dialog showing a player's profile. On creation it builds the curve layout and requests the
 * player's stats from the backend, with a loading overlay shown until the reply arrives. On
 * success it stores the equipment and card presets and creates the row panels in a fixed order. It
 * then applies the user's active preset, building a 3D avatar, the equipment view and two card
 * rows, and appends one line per statistic. SetPlayer must set playerId before OnCreated triggers
 * the load. Clear destroys the current avatar before a preset is applied and when the dialog
 * becomes inactive.
 */
using System.Collections.Generic;

using UnityEngine;

using TaltaTix.Backend;
using TaltaTix.Dialog;
using TaltaTix.Hope.Avatar;
using TaltaTix.Hope.SocialManagement.Requests;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;

using HopeAuthentication = TaltaTix.UserAuthentication.GameAuthentication<TaltaTix.Hope.UserAuthentication.PlayerData, TaltaTix.Hope.UserAuthentication.GameData>;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileDialog : BaseDialog
	{
		[SerializeField]
		private PlayerProfileAvatarRenderer avatarRenderer;

		[SerializeField]
		private PlayerProfileEquipment equipment;

		[SerializeField, NotNull]
		private PlayerProfileCurveItemController curveItemController;

		[SerializeField, NotNull]
		private PrefabPlaceholder curvePlaceholder;

		[SerializeField, NotNull]
		private CurveHorizontalLayoutController curveController;

		private HopeUser user;

		private AvatarController avatar;

		/// <summary>
		/// The active preset number, which SetPreset keeps between 1 and the configured number of
		/// presets.
		/// </summary>
		private int preset;

		/// <summary>
		/// Both dictionaries are keyed by preset number and are replaced wholesale by the backend
		/// result.
		/// </summary>
		private Dictionary<int, List<GameDataEquipment>> equipmentPresets = new Dictionary<int, List<GameDataEquipment>>();
		private Dictionary<int, List<PlayerCard>> cardsPresets = new Dictionary<int, List<PlayerCard>>();

		// Cached panels
		private PlayerProfileCurveItemPlayerData panelPlayerData;
		private PlayerProfileCurveItemClanAndRating panelClanAndRating;
		private PlayerProfileCurveItemCardsTitle panelCardsTitle;
		private PlayerProfileCurveItemCards panelCardsLine1;
		private PlayerProfileCurveItemCards panelCardsLine2;
		private PlayerProfileCurveItemStatsTitle panelStatsTitle;

		private UICurve curve;

		private string playerId;

		public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

		public void SetPlayer(string playerId)
		{
			this.playerId = playerId;
		}

		private void LoadPlayer()
		{
			Debug.Assert(!string.IsNullOrEmpty(playerId), "Load player id for player profile cannot be null");

			// The equipment view stays hidden unless the request succeeds.
			equipment.gameObject.SetActive(false);
			LoadingOverlay.ShowLoading(true);

			GetProfileStats.Params parameters = new GetProfileStats.Params
			{
				PlayerID = playerId,
			};

			MonoSingleton<BackendService>.Instance.SendRequest(new GetProfileStats(parameters, (result) =>
				{
					if (result.IsSuccess)
					{
						equipment.gameObject.SetActive(true);
						// On success the result is cast to ResponseSuccess to reach its model
						// data.
						GetProfileStatsResult resultTyped = ((ResponseSuccess)result).ModelData as GetProfileStatsResult;
						equipmentPresets = resultTyped.GetEquipmentsLists();
						cardsPresets = resultTyped.GetCards();
						SetUser(resultTyped.User);
						// SetStats runs after SetUser, so the statistic lines are appended below
						// the panels that SetUser creates.
						SetStats(resultTyped.Stats);
					}

					// The overlay is dismissed whether or not the request succeeded.
					LoadingOverlay.LoadingFinish();
				}));
		}


		protected override void OnCreated()
		{
			base.OnCreated();
			// The curve and its controller are set up before LoadPlayer, so they are ready when
			// the response adds rows.
			curve = curvePlaceholder.Instantiate<UICurve>();
			curveController.Init(curve);
			
			LoadPlayer();
		}

		private void SetUser(HopeUser user)
		{
			this.user = user;

			// Each CreateNewItem call adds a row, and the order of these calls sets the
			// top-to-bottom order of the panels.
			panelPlayerData = curveItemController.CreateNewItem().CreatePlayerData();
			panelClanAndRating = curveItemController.CreateNewItem().CreateClanAndRating();
			panelCardsTitle = curveItemController.CreateNewItem().CreateCardsTitle();
			panelCardsLine1 = curveItemController.CreateNewItem().CreateCards();
			panelCardsLine2 = curveItemController.CreateNewItem().CreateCards();
			panelStatsTitle = curveItemController.CreateNewItem().CreateStatsTitle();

			// SetPreset fills panelCardsLine1 and panelCardsLine2, so it must come after they are
			// created.
			SetPreset(user.ActivePreset);

			panelPlayerData.SetData(user);
			panelClanAndRating.SetData(user);
		}

		private void SetStats(PlayerStatistics stats)
		{
			SetStat("player/profile-dialog/stats-games-won", stats.GamesWon);
			SetStat("player/profile-dialog/stats-flawless", stats.Flawless);
			SetStat("player/profile-dialog/stats-close-call", stats.CloseCall);
			SetStat("player/profile-dialog/stats-pvp-rating-high", stats.PvpRatingHigh);
			SetStat("player/profile-dialog/stats-cards-found", stats.CardsFound);
			SetStat("player/profile-dialog/stats-equipment-found", stats.EquipmentFound);
			SetStat("player/profile-dialog/stats-total-donations", stats.TotalDonations);
			SetStat("player/profile-dialog/stats-damage-done-high", stats.DamageDoneHigh);
			SetStat("player/profile-dialog/stats-damage-avoided-high", stats.DamageAvoidedHigh);
			SetStat("player/profile-dialog/stats-sword-shield-fights", stats.SwordShieldFights);
			SetStat("player/profile-dialog/stats-long-sword-fights", stats.LongSwordFights);
			SetStat("player/profile-dialog/stats-great-weapon-fights", stats.GreatWeaponFights);
			SetStat("player/profile-dialog/stats-average-stamina", stats.AverageStamina);
		}

		private void SetStat(string localizationKey, float value)
		{
			// Each call appends a new row, so the 13 calls in SetStats appear in the order
			// written.
			curveItemController.CreateNewItem().CreateStatsLine()
				.SetData(Singleton<LocalizationManager>.Instance.GetLocalizedString(localizationKey), 
					value);
		}

		private void SetPreset(int value)
		{
			int maxPresets = Singleton<HopeAuthentication>.Instance.GameData.GameConfig.Presets;
			// Out-of-range values wrap around; for example, with 3 presets, 0 becomes 3, 4 becomes
			// 1 and 2 stays 2.
			value = value <= 0 ? maxPresets : (value > maxPresets ? 1 : value);
			preset = value;

			// Removes the previous avatar before a new one is built.
			Clear();

			// The backend result must contain an entry for this preset, because the Dictionary
			// indexer throws on a missing key.
			avatar = Singleton<AvatarManager>.Instance.Create(user.Gender, equipmentPresets[preset].ToArray(), Avatar.AvatarOptions.Default);

			avatarRenderer.SetRender(true);
			avatarRenderer.SetAvatar(avatar);
			avatarRenderer.AddTargetModel(avatar.gameObject);
			avatarRenderer.SetAvatarPosition();

			equipment.SetEquipment(equipmentPresets[preset].ToArray());

			// Setup cards

			int cardsAmount = panelCardsLine1.GetHoldersAmount();
			panelCardsLine1.SetCards(GetCardsRange(0, cardsAmount));
			panelCardsLine2.SetCards(GetCardsRange(cardsAmount, cardsAmount));
		}

		private List<PlayerCard> GetCardsRange(int index, int length)
		{
			// A start index past the end returns an empty list, so with n cards or fewer the
			// second row gets none.
			if (cardsPresets[preset].Count > index)
			{
				int amountLeft = cardsPresets[preset].Count - index;
				return cardsPresets[preset].GetRange(index, Mathf.Min(amountLeft, length));
			}

			return new List<PlayerCard>();
		}

		private void Clear()
		{
			// Nothing is cleaned up before the first avatar exists.
			if (avatar == null)
			{
				return;
			}

			avatarRenderer.SetRender(false);
			avatarRenderer.RemoveTargetModel(avatar.gameObject);
			Destroy(avatar.gameObject);
		}

		private void Awake()
		{
			// Awake prepares the renderer and the equipment view, and the renderer's object is
			// made active.
			avatarRenderer.Init();
			avatarRenderer.gameObject.SetActive(true);

			equipment.Init();
		}

		protected override void OnInactive()
		{
			base.OnInactive();
			// Releases the avatar's render target and destroys its GameObject when the dialog goes
			// inactive.
			Clear();
		}
	}
}
