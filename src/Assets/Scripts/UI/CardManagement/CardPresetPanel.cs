/*
 * Shows one card preset as a fixed row of card holders and relays clicks on them through
 * CardClicked. Awake creates one holder per slot, up to CardPreset.MaxCardsInPreset, so Awake must
 * run before SetPreset, whose refresh asserts those holders exist. SetPreset moves the
 * PresetUpdated subscription from the old preset to the new one, raises this panel's own
 * PresetUpdated, then redraws each slot. Later updates from the bound preset redraw the slots and
 * raise the event again. The other public methods apply one action to each holder, such as shaking
 * them while a replacement is being picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Hope.CardManagement;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UserAuthentication;
using UnityEngine;

namespace TaltaTix.UI.CardManagement
{
    /// <summary>
    /// Displayed all cards in selected preset for user to interact
    /// </summary>
    public class CardPresetPanel : MonoBehaviour
    {
        /// <summary>
        /// Raised with the clicked holder; every holder created in CreateCardHolders forwards its
        /// own click here.
        /// </summary>
        public event Action<CardHolder> CardClicked;
        /// <summary>
        /// Raised on SetPreset and whenever the bound preset reports an update with a matching ID.
        /// </summary>
        public event CardPreset.PresetUpdatedHandler PresetUpdated;

        [SerializeField] private CardHolder cardHolderPrefab = null;

        /// <summary>
        /// Stays null until Awake; it then always holds exactly MaxCardsInPreset holders, including
        /// slots with no card.
        /// </summary>
        private List<CardHolder> cardHolders;

        public CardPreset Preset { get; private set; }

        private CardManager cardManager { get { return CurrentPlayer.CardManager; } }

        /// <summary>
        /// Load the specific preset and display it on the panel
        /// </summary>
        /// <param name="presetID">The preset to be displayed</param>
        public void SetPreset(int presetID)
        {
            //If we used to have bind to another preset in this preset panel, unsbcribe it first!
            UnsubscribeEvents();

            // Preset is swapped only after unsubscribing, because UnsubscribeEvents reads Preset
            // to detach from the previous one.
            Preset = cardManager.GetPreset(presetID);

            SubscribeEvents();

            // This is raised before UpdateVisual, so listeners see the new Preset while the
            // holders still show the old cards.
            if (PresetUpdated != null)
                PresetUpdated(Preset);

            UpdateVisual();
        }

        /// <summary>
        /// Shaking marks every slot, empty ones included, as a pick target while a card is being
        /// chosen to swap in.
        /// </summary>
        public void StartCardReplacementSelection()
        {
            foreach (CardHolder cardHolder in cardHolders)
                cardHolder.StartShake();
        }

        public void StopCardReplacementSelection()
        {
            foreach (CardHolder cardHolder in cardHolders)
                cardHolder.StopShake();
        }

        public void HideCardDetail()
		{
            // Guards calls that arrive before Awake has created the holders.
            if (cardHolders == null)
                return;

            foreach (CardHolder cardHolder in cardHolders)
                cardHolder.HideCardDetail();
        }

        public void HideAllNewCardIcons()
        {
            if (cardHolders == null)
                return;

            foreach (CardHolder cardHolder in cardHolders)
                cardHolder.HideNewIcon();
        }

        public void PlayFadeInAnimation()
        {
            foreach (CardHolder cardHolder in cardHolders)
            {
                cardHolder.TriggerFadeInAnimation();
            }
		}

        /// <summary>
        /// Set each card's clicked sound id.
        /// </summary>
        /// <param name="soundId">Sound id</param>
        public void SetCardClickSound(SoundIDs soundId)
        {
            foreach (CardHolder cardHolder in cardHolders)
            {
                cardHolder.SetTargetSound(soundId);
            }
        }

        /// <summary>
        /// If isShow is true, display card weapon type icon.
        /// </summary>
        public void DisplayWeaponTypeIcons(bool isShow)
        {
            if (cardHolders == null)
                return;

            foreach (CardHolder cardHolder in cardHolders)
            {
                cardHolder.DisplayWeaponTypeIcon(isShow);
            }
        }

        #region Private
        private void CreateCardHolders()
        {
            // CreateCardHolders must run once only, or the old holders would stay parented here
            // alongside the new ones.
            Debug.Assert(cardHolders == null);

            cardHolders = new List<CardHolder>();
            for (int i = 0; i < CardPreset.MaxCardsInPreset; i++)
            {
                CardHolder cardHolder = UnityEngine.Object.Instantiate(cardHolderPrefab);

                // Parenting to this panel's transform puts the holders under it, in creation
                // order, which is the slot order.
                cardHolder.transform.SetParent(transform);
                cardHolders.Add(cardHolder);

                // Subscribed once for the holder's lifetime; SetCard in UpdateVisual rebinds the
                // data but not this handler.
                cardHolder.CardClicked += OnCardClicked;
            }
        }

        public List<CardHolder> GetAllCardHolders()
		{
            return cardHolders;
		}

        #region Event Subscribion
        private void Awake()
        {
            CreateCardHolders();
        }

        private void SubscribeEvents()
        {
            Preset.PresetUpdated += OnPresetUpdated;            
        }

        private void UnsubscribeEvents()
        {
            if (Preset != null)
                Preset.PresetUpdated -= OnPresetUpdated;            
        }
        #endregion

        #region События
        private void OnPresetUpdated(CardPreset preset)
        {
            // Updates from a preset with a different ID are ignored, so only the bound preset's
            // changes redraw this panel.
            if (preset.CardPresetID != Preset.CardPresetID)
                return;

            UpdateVisual();            

            if (PresetUpdated != null)
                PresetUpdated(preset);
        }

        #endregion
        #region Сетап
        private void UpdateVisual()
        {
            Debug.Assert(cardHolders != null && cardHolders.Count == CardPreset.MaxCardsInPreset, "Holder count mismatch");
            // A preset holding more cards than there are slots would leave the extra cards
            // undisplayed.
            Debug.Assert(CardPreset.MaxCardsInPreset >= Preset.Cards.Count, "Preset size mismatch");

            
            //Display card user already had in preset
            for (int i = 0; i < CardPreset.MaxCardsInPreset; i++)
            {
                CardHolder cardHolder = cardHolders[i];
                // ElementAtOrDefault gives null past the end, so with 3 cards in the preset, slots
                // 0 to 2 show cards and every later slot shows Empty.
                PlayerCard card = Preset.Cards.ElementAtOrDefault(i);

                // The card is set before the state, so the state chosen below is applied last.
                cardHolder.SetCard(card, true);

                if (card == null)
                {
                    cardHolder.SetCardState(CardHolder.CardHolderStates.Empty);
                }
                //Weapon is incompatible
                else if (!Preset.IsCardCompatible(card))
                {
                    cardHolder.SetCardState(CardHolder.CardHolderStates.WeaponIncompatible);
                }
                else
                {
                    cardHolder.SetCardState(CardHolder.CardHolderStates.Normal);
                }
            }
        }
        #endregion
        #region Listeners
        private void OnCardClicked(CardHolder holder)
        {
            if (CardClicked != null)
                CardClicked(holder);
        }
        #endregion
        #region MonoBehaviours
        /// <summary>
        /// Detaching on destroy keeps the preset from calling back into a destroyed panel.
        /// </summary>
        private void OnDestroy()
        {
            UnsubscribeEvents();
        }
        #endregion
        #endregion
    }
}
