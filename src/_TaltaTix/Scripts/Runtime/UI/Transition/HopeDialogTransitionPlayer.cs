/*
 * Plays transitions for a batch of dialogs being shown and hidden, wrapping them in a full-screen
 * overlay when that is allowed. PlayTransition logs an inventory-close analytics event, decides
 * whether to use the overlay and picks its color. It then shows the overlay, runs both sets of
 * dialog transitions and hides the overlay again. The overlay comes from the DialogReferenceHolder
 * on the DialogManager object and is read once in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TaltaTix.Dialog;
using TaltaTix.Dialog.Transition.Players;
using TaltaTix.Hope.Analytics;
using TaltaTix.Hope.UI.BattleFlow.Introduction;
using TaltaTix.Hope.UI.BattleFlow.Battle;
using TaltaTix.Hope.UI.BattleFlow.RoundResult;
using TaltaTix.Hope.UI.BattleFlow.Result;
using TaltaTix.Hope.UI.BattleFlow.DebugUI;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.News;
using TaltaTix.Hope.UI.AssetBundle;
using TaltaTix.Hope.UI.CinematicManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Transition
{
    public class HopeDialogTransitionPlayer : DialogTransitionPlayer
    {
        private readonly TransitionOverlay overlay;

        /// <summary>
        /// These are matched by exact type, so a subclass of a listed dialog still gets the
        /// overlay.
        /// </summary>
        private readonly Type[] noOverlayDialogs = new[]
        {
            typeof(IntroductionDialog), // normal dialog opening leads to crash as it contains an animating body
            typeof(BattleDialog), // crash for the same reason above
            typeof(RoundResultDialog), // crash for the same reason above
            typeof(BattleResultDialog), // crash for the same reason above
            typeof(BattleDebugDialog),
            typeof(IAPResponseDialog),
            typeof(TournamentInfoDialog),
            typeof(LootBoxInfoDialog),
            typeof(NewsPopup),
            typeof(AssetBundleProgressDialog),
            typeof(CinematicDialog),
        };

        /// <summary>
        /// A transition that involves this exact type uses the white overlay instead of the black
        /// one.
        /// </summary>
        private readonly Type specialTransitionType = typeof(LootBoxOpeningDialog);

        public HopeDialogTransitionPlayer()
        {
            // Requires the DialogManager singleton to carry a DialogReferenceHolder component when
            // this player is constructed.
            var dialogReferenceHolder = MonoSingleton<DialogManager>.Instance.GetComponent<DialogReferenceHolder>();

            overlay = dialogReferenceHolder.TransitionOverlay;
        }

        private bool IsSpecialTransition(IEnumerable<BaseDialog> dialogs)
        {
            bool isSpecial = false;

            foreach (var dialog in dialogs)
            {
                if (dialog.GetType() == specialTransitionType)
                {
                    isSpecial = true;
                    break;
                }
            }

            return isSpecial;
        }

        public override IEnumerator PlayTransition(IEnumerable<BaseDialog> showingDialogs,
            IEnumerable<BaseDialog> hidingDialogs)
        {
            LogAnalytics(showingDialogs, hidingDialogs);

            bool playOverlay = ShouldPlayOverlay(showingDialogs, hidingDialogs);

            if (showingDialogs.Count() > 0)
            {
                PrintDialogs("Opening", showingDialogs);
                // When both lists are non-empty, the hiding check runs second and wins. For
                // example, showing a LootBoxOpeningDialog while hiding any other dialog type gives
                // a black overlay.
                overlay.SetColor(IsSpecialTransition(showingDialogs));
            }

            if (hidingDialogs.Count() > 0)
            {
                PrintDialogs("Hiding", hidingDialogs);
                overlay.SetColor(IsSpecialTransition(hidingDialogs));
            }

            if (playOverlay)
            {
                // The overlay is fully shown before any dialog transition starts and is hidden
                // only afterwards, so dialogs are swapped behind it.
                yield return StartCoroutine(overlay.ShowOverlay());
            }

            // The transitions of both lists are handed over in one call, and the overlay waits for
            // that call to finish before it is hidden.
            yield return StartCoroutines(
                PlayDialogTransitions(showingDialogs),
                PlayDialogTransitions(hidingDialogs));

            if (playOverlay)
            {
                yield return StartCoroutine(overlay.HideOverlay());
            }
        }

        /// <summary>
        /// Logs an inventory close only when an active InventoryDialog is among the hiding dialogs
        /// and at least one dialog is being shown. The destination is the type name of the first
        /// showing dialog.
        /// </summary>
        private void LogAnalytics(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs)
        {
            bool hidingInventoryActive = false;

            foreach (var eachHiding in hidingDialogs)
            {
                if (eachHiding is InventoryDialog && eachHiding.gameObject.activeSelf)
                {
                    hidingInventoryActive = true;
                }
            }

            if (hidingInventoryActive && showingDialogs.Count() > 0)
            {
                string closeTo = showingDialogs.First().GetType().Name;
                MonoSingleton<HopeAnalytics>.Instance.Inventory.LogInventoryClose(closeTo);
            }
        }

        private void PrintDialogs(string action, IEnumerable<BaseDialog> dialogs)
        {
        }

        private bool ShouldPlayOverlay(IEnumerable<BaseDialog> showingDialogs, IEnumerable<BaseDialog> hidingDialogs)
        {
            bool stopSignalReceived = HasModalDialog(showingDialogs) || HasModalDialog(hidingDialogs);
            bool unsupportedDialogDetected = HasNoOverlayDialog(showingDialogs) || HasNoOverlayDialog(hidingDialogs);
            // The overlay is skipped when it is locked, when either list contains a ModalDialog,
            // or when either list contains a no-overlay type.
            return !overlay.IsLocked && !stopSignalReceived && !unsupportedDialogDetected;
        }

        private bool HasNoOverlayDialog(IEnumerable<BaseDialog> dialogs)
        {
            bool hasNoOverlayDialog = false;

            foreach (var dialog in dialogs)
            {
                if (IsNoOverlayDialog(dialog))
                {
                    hasNoOverlayDialog = true;
                    break;
                }
            }

            return hasNoOverlayDialog;
        }

        private bool IsNoOverlayDialog(BaseDialog dialog)
        {
            return noOverlayDialogs.Contains(dialog.GetType());
        }

        private bool HasModalDialog(IEnumerable<BaseDialog> dialogs)
        {
            bool hasModalDialog = false;

            foreach (var eachDialog in dialogs)
            {
                // Uses 'is', so unlike the exact-type checks, subclasses of ModalDialog count as
                // modal too.
                if (eachDialog is ModalDialog)
                {
                    hasModalDialog = true;
                    break;
                }
            }

            return hasModalDialog;
        }
    }
}
