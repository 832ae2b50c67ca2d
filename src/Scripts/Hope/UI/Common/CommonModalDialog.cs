/*
 * Implements a yes/no modal dialog on top of ModalDialog. Callers fill in the title, message and
 * answer callback through InitMessage, then may show a currency amount and icon, relabel or hide
 * either button, attach an NPC panel, or change sounds. Either button plays a close sound, closes
 * the dialog and hands true or false to the answer callback through the close callback. The open
 * and close sounds use SoundIDs paths once all asset bundles are ready, and otherwise fall back to
 * the serialized default references.
 */
using System;
using TaltaTix.AssetBundle;
using TaltaTix.Dialog;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Sound;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using Sound = TaltaTix.Hope.Sound;

namespace TaltaTix.Hope.UI.Common
{
    public class CommonModalDialog : ModalDialog
    {
        [SerializeField]
        private Text currencyAmount;

        [SerializeField]
        private Text yesButtonText;
        
        [SerializeField]
        private Text noButtonText;

        [SerializeField]
        private Image currencyIcon;

        [SerializeField]
        private HopeButton yesButton;

        [SerializeField]
        private HopeButton noButton;

        [SerializeField]
        private PrefabPlaceholder npcPanelPlaceholder;

        [SerializeField]
        private RectTransform bgRect;
        
        [SerializeField]
        private SoundReference defaultOpenSound;
        
        [SerializeField]
        private SoundReference defaultCloseSound;
        
        private Action<bool> answerCallback;
        /// <summary>
        /// Replaced by SetOpenSound and SetCloseSound. The open sound is read in OnCreated, so
        /// changing it afterwards has no effect on that dialog's opening.
        /// </summary>
        private SoundIDs openSound = Sound.SoundIDs.PopupOpen;
        private SoundIDs closeSound = Sound.SoundIDs.PopupClose;

        /// <summary>
        /// Fraction of the NPC image width used as the background's left offset. For example, an
        /// image 200 wide gives offsetMin.x = 60.
        /// </summary>
        private const float npcPadding = 0.3f;

        /// <summary>
        /// Hides the currency row; call SetShowCurrency afterwards to show an amount.
        /// </summary>
        public void InitMessage(string title, string message, Action<bool> answerCallback)
        {
            Setup(title, message, answerCallback, false);
            currencyAmount.gameObject.SetActive(false);
            currencyIcon.gameObject.SetActive(false);
        }

        public void SetShowCurrency(long amount, CurrencyID currencyId)
        {
            // "N0" adds group separators and drops decimals in the current culture, so 1234567
            // becomes "1,234,567" under en-US.
            currencyAmount.text = amount.ToString("N0");
            // Looks up the currency's sprite in the authenticated game data by its ID.
            currencyIcon.sprite = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetGameDataCurrencyByID(currencyId).GetCurrencySprite();
            
            currencyAmount.gameObject.SetActive(true);
            currencyIcon.gameObject.SetActive(true);
        }

        public void SetYesButtonText(string text)
        {
            Debug.Assert(yesButtonText != null, "No Button's text not assigned");
            yesButtonText.text = text;
        }
        
        public void SetNoButtonText(string text)
        {
            Debug.Assert(noButtonText != null, "No Button's text not assigned");
            noButtonText.text = text;
        }
        
        public void SetActiveYesButton(bool isActive)
        {
            yesButton.gameObject.SetActive(isActive);
        }
        
        public void SetActiveNoButton(bool isActive)
        {
            noButton.gameObject.SetActive(isActive);
        }

        /// <summary>
        /// Instantiates a panel from the placeholder on every call, and passes even null data to
        /// it. With no NPC the background's left edge goes back to 0; otherwise it is pushed right
        /// past part of the NPC image.
        /// </summary>
        public void SetNPCPanel(NPCData data, bool showLevel = true)
        {
            var npcPanel = npcPanelPlaceholder.Instantiate<NpcPanel>();
            npcPanel.SetData(data, showLevel);
            if (data == null)
            {
                bgRect.offsetMin = new Vector2(0, bgRect.offsetMin.y);
            }
            else
            {
                bgRect.offsetMin = new Vector2(npcPanel.GetNPCImageRect().width * npcPadding, bgRect.offsetMin.y);
            }
        }

        public void SetYesButtonSound(SoundIDs soundId)
        {
            yesButton.SetTargetSound(soundId);
        }
        
        public void SetNoButtonSound(SoundIDs soundId)
        {
            noButton.SetTargetSound(soundId);
        }

        public void SetOpenSound(SoundIDs soundID)
        {
            openSound = soundID;
        }

        public void SetCloseSound(SoundIDs soundID)
        {
            closeSound = soundID;
        }

        protected override void OnCreated()
        {
            base.OnCreated();

            // The SoundIDs path is used only when all bundles are ready. Otherwise the serialized
            // reference is played if one is assigned.
            if (MonoSingleton<TAAssetBundleManager>.Instance.AreAllAssetBundlesReady && openSound != null)
            {
                Singleton<SoundManager>.Instance.Play(openSound.Path);
            }
            else if (defaultOpenSound != null)
            {
                Singleton<SoundManager>.Instance.Play(defaultOpenSound);
            }
        }

        /// <summary>
        /// Validates the serialized references in development builds, then stores the texts and
        /// callback. It also subscribes both buttons, which add handlers each time it runs.
        /// </summary>
        private void Setup(string title, string message, Action<bool> answerCallback, bool isShowCurrency)
        {
            Debug.Assert(titleText != null, "Title text is not assigned");
            Debug.Assert(messageText != null, "Message text is not assigned");
            Debug.Assert(yesButton != null, "YesButton is not assigned");
            Debug.Assert(noButton != null, "NoButton is not assigned");
            Debug.Assert(currencyAmount != null, "Price text is not assigned");
            Debug.Assert(currencyIcon != null, "Currency icon is not assigned");

            titleText.text = title;
            messageText.text = message;
            this.answerCallback = answerCallback;

            yesButton.ButtonClicked += () => OnAnswer(true);
            noButton.ButtonClicked += () => OnAnswer(false);
        }

        /// <summary>
        /// Plays the close sound immediately, but the caller's callback runs only when
        /// CloseWithCallback fires its close callback.
        /// </summary>
        private void OnAnswer(bool answer)
        {
            if (MonoSingleton<TAAssetBundleManager>.Instance.AreAllAssetBundlesReady && closeSound != null)
            {
                Singleton<SoundManager>.Instance.Play(closeSound.Path);
            }
            else if (defaultCloseSound != null)
            {
                Singleton<SoundManager>.Instance.Play(defaultCloseSound);
            }

            CloseWithCallback(() =>
            {
                answerCallback?.Invoke(answer);
            });
        }
    }
}
