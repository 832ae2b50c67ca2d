/*
 * Points the player at the inventory button on the main menu. The routine waits until the main
 * menu is the showing dialog, then keeps both the menu and its inventory button.
 * ExplainInventoryButton highlights the button and shows a left-pointing arrow. A click finishes
 * the trigger; the panel is then cleaned up and the main menu background is sent to its lowest
 * layer.
 */
namespace TaltaTix.Hope.Tutorial
{
    using System.Collections;
    using TaltaTix.Hope.UI.MainMenu;
    using TaltaTix.Hope.UI.Tutorial;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// Press inventory at main menu
    /// </summary>
    public class SequenceCardUpgradeStartInventory : TutorialSequence
    {
        private MainMenuDialog mainMenuDialog;
        private InventoryButton inventoryButton;

        public SequenceCardUpgradeStartInventory(ITutorialEventHandler handler) : base(handler) { }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.UpgradeStartInventory;

        protected override void OnStart() { }

        protected override IEnumerator OnUpdateRoutine()
        {
            trigger.Reset();

            // This step has no recovery branch; it starts only once the main menu is on screen.
            yield return new WaitUntil(() =>
            {
                return tutorialEventHandler.UIHandler.CurrentShowingDialog as MainMenuDialog;
            });

            mainMenuDialog = tutorialEventHandler.UIHandler.CurrentShowingDialog as MainMenuDialog;
            inventoryButton = mainMenuDialog.GetInventoryButton();

            yield return ExplainInventoryButton();
            CleanUpAll();
            mainMenuDialog.MoveBackgroundToLowest();
        }

        private IEnumerator ExplainInventoryButton()
        {
            CreateTutorialPanel<MainMenuDialog>();

            SetActiveParentLayoutGroup(inventoryButton.transform, false);
            HighlightElement(inventoryButton.transform, true);
            // The arrow is placed on the dummy found for the button, not on the button's own
            // transform.
            tutorialPanel.SetArrow(tutorialPanel.FindArrowDummy(inventoryButton.transform));
            tutorialPanel.SetArrowPointingDirection(TutorialPanel.ArrowPointingDirection.Left);
            inventoryButton.onClick.AddListener(OnClickInventoryButton);

            yield return trigger;
        }

        private void OnClickInventoryButton()
        {
            inventoryButton.onClick.RemoveListener(OnClickInventoryButton);
            trigger.Finish();
        }
    }
}
