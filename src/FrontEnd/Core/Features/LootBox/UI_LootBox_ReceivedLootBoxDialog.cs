/*
 * Announces one or more received loot boxes, showing the first box's model, its name and a count,
 * and lets the player open it straight away. Each Init overload places the model in the render
 * target with rendering off; Start turns rendering on and starts the ambient sound, which
 * OnDestroy stops. Open Now checks for a free inventory slot and asks LootBoxManager to open the
 * first box. On success the response tears down the model, shows the opening animation and closes
 * this dialog.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using UnityEngine;
	using UnityEngine.UI;
	using TaltaTix.UI;
	using UserAuthentication;
	using TaltaTix.Hope.LootBox;
	using TaltaTix.Hope.UI.Common;
	using TaltaTix.Utilities.Inspector;
	using TaltaTix.Hope.Utilities;

	public class ReceivedLootBoxDialog : BaseLootBoxDialog
	{
		[SerializeField]
		[NotNull]
		private HopeButton openNowButton = null;

		[SerializeField]
		[NotNull]
		private Text lootBoxName = null;

		[SerializeField]
		[NotNull]
		private RenderToTextureRenderer lootBoxRenderer = null;

		[SerializeField]
		[NotNull]
		private Text amountText = null;

		private PlayerLootBox[] playerLootBoxes;
		private LootBoxItem box;
		private LootBoxSoundPlayer soundPlayer = new LootBoxSoundPlayer();

		public ReceivedLootBoxDialog() : base()
		{
		}

		public void Init(PlayerLootBox[] playerLootBoxes)
		{
			Debug.Assert(playerLootBoxes != null && playerLootBoxes.Length > 0, "Receive loot box data incorrect");

			this.playerLootBoxes = playerLootBoxes;

			// The count is the number of boxes passed in, e.g. x3 for three.
			this.amountText.text = string.Format("x{0}", playerLootBoxes.Length);

			this.box = CreateLootBoxItem(playerLootBoxes[0], true);
			this.lootBoxName.text = GetLootBoxName(playerLootBoxes[0]);

			this.openNowButton.ButtonClicked += OnClickOpenNow;
			this.lootBoxRenderer.gameObject.SetActive(true);
			this.lootBoxRenderer.Init();
			this.lootBoxRenderer.AddTargetModel(this.box.gameObject);
			// Rendering stays off until Start turns it on.
			this.lootBoxRenderer.SetRender(false);
		}

		/// <summary>
		/// Wraps one box in a single-element array, so the count reads x1.
		/// </summary>
		public void Init(PlayerLootBox playerLootBox)
		{
			Debug.Assert(playerLootBox != null, "Receive loot box data incorrect");
			Init(new PlayerLootBox[] { playerLootBox });
		}

		/// <summary>
		/// Unlike the array overload, the count comes from amount and the name is read directly
		/// from game data.
		/// </summary>
		public void Init(PlayerLootBox lootbox, int amount)
		{
			var gameDataLootbox = TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData.GetGameDataLootBoxByID(lootbox.LootBoxGameDataID);

			this.playerLootBoxes = new PlayerLootBox[] { lootbox };
			this.amountText.text = string.Format("x{0}", amount);
			this.box = CreateLootBoxItem(lootbox, true);
			this.lootBoxName.text = gameDataLootbox.LocalizationName.Get();
			this.openNowButton.ButtonClicked += OnClickOpenNow;
			this.lootBoxRenderer.gameObject.SetActive(true);
			this.lootBoxRenderer.Init();
			this.lootBoxRenderer.AddTargetModel(this.box.gameObject);
			this.lootBoxRenderer.SetRender(false);
		}

		public RenderToTextureRenderer GetLootBoxRenderer()
		{
			return this.lootBoxRenderer;
		}

		public HopeButton GetOpenNowButton()
		{
			return openNowButton;
		}

		/// <summary>
		/// Each Init call subscribes OnClickOpenNow; this is the only place it is detached.
		/// </summary>
		public void RemoveListenOnViewButtonEvent()
		{
			this.openNowButton.ButtonClicked -= OnClickOpenNow;
		}

		protected override void OpenLootBoxResponse(bool isSuccess, PlayerLootBox playerLootBox, int openedIndex, OpenLootBoxModel openLootBoxModel)
		{
			LoadingOverlay.LoadingFinish();
			// On failure the dialog stays open with its model in place.
			if (isSuccess == false)
			{
				return;
			}

			// The model is released from the render target and destroyed before the opening
			// animation is shown.
			this.lootBoxRenderer.SetRender(false);
			this.lootBoxRenderer.RemoveTargetModel(this.box.gameObject);
			Destroy(this.box.gameObject);

			ShowOpeningLootBoxAnimation(playerLootBox, openedIndex, openLootBoxModel);
			Close();
		}


		private void Start()
		{
			this.lootBoxRenderer.SetRender(true);
			this.soundPlayer.PlayAmbientSound();
		}

		private void OnDestroy()
		{
			this.soundPlayer.StopAmbientSound();
		}

		private void OnClickOpenNow()
		{
			Debug.Assert(playerLootBoxes != null && playerLootBoxes.Length > 0, "Player recevied incorrect loot box data");

			if (this.CheckInventorySlot())
			{
				TaltaTix.Utilities.MonoSingleton<TaltaTix.Hope.Analytics.HopeAnalytics>.Instance.LootBox.LogLootBoxOpenNowButton(this.playerLootBoxes[0]);
				LoadingOverlay.ShowLoading(true);
				LootBoxManager.Instance.OpenLootBox(playerLootBoxes[0].LootBoxDatabaseID, OpenLootBoxResponse);
			}
		}
	}
}
