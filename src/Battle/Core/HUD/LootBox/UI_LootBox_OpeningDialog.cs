/*
 * Plays one loot box's opening animation in its own render target, then cleans up. PlayAnimation
 * must run before the dialog becomes active, because OnActive reads the stored box to choose the
 * opening sound. When the animation ends, the model is removed and destroyed, the caller's
 * callback runs, and the dialog closes.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using UnityEngine;
	using TaltaTix.UI;
	using TaltaTix.Hope.LootBox;
	using UserAuthentication;
	using Utilities;

	public class LootBoxOpeningDialog : BaseLootBoxDialog
	{
		[SerializeField]
		private RenderToTextureRenderer openingRenderer = null;

		private System.Action callback;
		private PlayerLootBox playerLootBox;
		private LootBoxItem lootBoxItem;

		public LootBoxOpeningDialog() : base()
		{
		}

		public void PlayAnimation(PlayerLootBox playerLootBox, System.Action callback)
		{
			this.playerLootBox = playerLootBox;
			this.callback = callback;
			this.openingRenderer.Init();
			this.lootBoxItem = CreateLootBoxItem(playerLootBox, true);
			this.openingRenderer.AddTargetModel(this.lootBoxItem.gameObject);
			this.lootBoxItem.PlayOpenAnimation(OnAnimationFinished);
		}


		protected override void OnActive()
		{
			base.OnActive();

			var soundPlayer = new LootBoxSoundPlayer();

			Debug.Assert(this.playerLootBox != null, "Player lootbox should not be null.");
			var gameDataLootbox = (TaltaTix.UserAuthentication.GameAuthentication<PlayerData, GameData>.Instance.GameData).GetGameDataLootBoxByID(this.playerLootBox.LootBoxGameDataID);
			soundPlayer.PlayOpeningSoundByType(gameDataLootbox.LootBoxModelType);
		}

		public void OnAnimationFinished()
		{
			this.openingRenderer.RemoveTargetModel(this.lootBoxItem.gameObject);
			Object.Destroy(this.lootBoxItem.gameObject);

			// The callback is invoked before Close is called.
			this.callback?.Invoke();
			Close();
		}
	}
}
