/*
 * Teaches weapon switching from the main menu. It waits for the main menu dialog and takes its
 * Sword and Shield toggle. When the toggle's parent animation ends, it highlights the toggle with
 * a downward arrow and a centered localized info panel. Selecting the toggle finishes the trigger
 * reset at the start. Afterwards the toggle's layout grouping is restored, all tutorial highlights
 * are cleaned up and the menu background is moved to the lowest position.
 */
using System.Collections;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.Tutorial;
using TaltaTix.Hope.UserAuthentication;
using static TaltaTix.Hope.UI.Tutorial.TutorialPanel;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Tutorial
{
    public class SequenceSwitchWeaponStart : TutorialSequence
    {
        MainMenuDialog mainMenuDialog;
        TabPresetWeaponTypeToggle swordAndShieldToggle;

        public SequenceSwitchWeaponStart(ITutorialEventHandler handler) : base(handler) {}

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.NewWeaponTapAnywhere;

        protected override void OnStart() {}

        protected override IEnumerator OnUpdateRoutine()
        {
            // Reset first, so the trigger awaited in ExplainSwordAndShieldToggle starts
            // unfinished.
            trigger.Reset(float.MaxValue);
            // The as-cast result itself is the wait condition, so the wait ends once the showing
            // dialog is a MainMenuDialog.
            yield return new UnityEngine.WaitUntil(()=>tutorialEventHandler.UIHandler.CurrentShowingDialog 
                                              as MainMenuDialog);

            mainMenuDialog = tutorialEventHandler.UIHandler.CurrentShowingDialog as MainMenuDialog;
            
            
            
            swordAndShieldToggle = mainMenuDialog.GetWeaponTypeToggle(WeaponType.SwordAndShield);
            yield return ExplainSwordAndShieldToggle();
            
            CleanUpAll();
            mainMenuDialog.MoveBackgroundToLowest();
        }

        private IEnumerator ExplainSwordAndShieldToggle()
        {
            // Waits for the parent animator so the panel, highlight and arrow are set up after the
            // toggle has finished animating.
            yield return new WaitAnimationEnd(swordAndShieldToggle.ParentAnimator);
            CreateTutorialPanel<MainMenuDialog>();
            SetActiveParentLayoutGroup(swordAndShieldToggle.transform, false);
            HighlightElement(swordAndShieldToggle.transform, true);
            tutorialPanel.SetArrow(tutorialPanel.FindArrowDummy(swordAndShieldToggle.transform));
            tutorialPanel.SetArrowPointingDirection(ArrowPointingDirection.Bottom);
            tutorialPanel.ShowInfoPanel(LocalizationKeyExtension.Get("tutorial/switch-weapon/title", null, true),
                LocalizationKeyExtension.Get("tutorial/switch-weapon/description", null, true), 
                PanelAlignment.Center);

            swordAndShieldToggle.ToggleSelected += OnSwordAndShieldToggleClick;
            yield return trigger;
            
            // Re-enables the layout grouping disabled before the highlight, only after the toggle
            // was selected.
            SetActiveParentLayoutGroup(swordAndShieldToggle.transform, true);
        }

        /// <summary>
        /// The weapon type argument is ignored: any ToggleSelected event unsubscribes the handler
        /// and ends the wait.
        /// </summary>
        private void OnSwordAndShieldToggleClick(WeaponType type)
        {
            swordAndShieldToggle.ToggleSelected -= OnSwordAndShieldToggleClick;
            trigger.Finish();
        }
    }
}
