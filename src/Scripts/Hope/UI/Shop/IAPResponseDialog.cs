/*
 * Dialog that hosts purchase result popups: a promotion reward, a received-currency popup, or a
 * purchase error. Each Show method instantiates the popup prefab, initializes it and hands it to
 * AddPopup, which parents and counts it. The dialog closes itself once every counted popup has
 * raised Closed.
 */
using Newtonsoft.Json;
using TaltaTix.Dialog;
using TaltaTix.Hope.Purchase;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Sound;
using TaltaTix.Store.Model;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
	public class IAPResponseDialog : BaseDialog
	{

		private const string npcAssetPath = "AssetBundles/UI/Common/NPC/NPCAlysha";
		private const string hardCurrencyIconPath = "AssetBundles/UI/Common/CurrencyIcons/Gem0";

		public override DialogLayer GetDialogLayer => DialogLayer.Normal;

		[SerializeField]
		private GameObject popupHolder = null;
		[SerializeField]
		private Transform popupContent = null;
		[SerializeField]
		private ShopPromotionRewardPopup shopPromotionRewardPrefab = null;
		[SerializeField]
		private PurchaseErrorPopup purchaseErrorPrefab = null;
		[SerializeField]
		private ShopReceiveCurrencyPopup shopReceiveCurrencyPrefab = null;
		[SerializeField]
		private PrefabPlaceholder npcPanelPlaceholder = null;

		/// <summary>
		/// Number of open popups added through AddPopup; when OnPopupClosed brings it to zero, the
		/// dialog closes.
		/// </summary>
		private int popupCount;

		protected override void OnCreated()
		{
			base.OnCreated();
		}

		public ShopPromotionRewardPopup ShowPromotionReward(StoreResponseModel responseData, long prevSoftCurrency, long prevHardCurrency)
		{
			var popup = Instantiate(shopPromotionRewardPrefab);
			popup.Init(responseData, prevSoftCurrency, prevHardCurrency);
			// The promotion popup goes under popupHolder, while the currency and error popups go
			// under popupContent.
			AddPopup(popup, popupHolder.transform);
			return popup;
		}

		public ShopReceiveCurrencyPopup ShowCurrencyReward(GameProduct product)
		{
			SetNPC(UserAuthentication.NPC.Commander.GetNPCData(), false);
			var popup = Instantiate(shopReceiveCurrencyPrefab);
			// The product payload is JSON parsed as ProductReward, used here only for the icon
			// path whose sprite is loaded for the popup.
			var rewardData = JsonConvert.DeserializeObject<ProductReward>(product.Payload);
			popup.InitHardCurrency(product, "iap/response-dialog/receive-gems".Get(),Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(rewardData.IconPath), null);
			AddPopup(popup, popupContent);

			Singleton<SoundManager>.Instance.Play(SoundIDs.GainHardCurrency.Path);
			return popup;
		}

		public PurchaseErrorPopup ShowErrorPopup()
		{
			var popup = Instantiate(purchaseErrorPrefab);
			popup.Init();
			AddPopup(popup, popupContent);
			return popup;
		}

		public void SetNPC(UI.Common.NPCData npcData, bool showLevel = true)
		{
            UI.Common.NpcPanel pnl = npcPanelPlaceholder.Instantiate<UI.Common.NpcPanel>();
            pnl.SetData(npcData, showLevel);
		}


		private void AddPopup(BaseShopPopup popup, Transform parent)
		{
			// Example: two popups shown raise the count to 2; the first close leaves 1, and the
			// second reaches 0 and closes the dialog.
			popupCount++;
			popup.transform.SetParent(parent, false);
			popup.Closed += OnPopupClosed;
		}
		private void OnPopupClosed()
		{
			popupCount--;
			if(popupCount == 0)
			{
				Close();
			}
		}
	}
}
