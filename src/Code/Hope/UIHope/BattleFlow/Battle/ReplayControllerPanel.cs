/*
 * A replay control bar with buttons to step rounds, pause or resume, share a screenshot and cycle
 * speed, plus the opponent deck bar. The panel keeps no replay state of its own. The round label,
 * the round buttons and the pause icon are re-read from ReplayManager, so each handler calls the
 * matching Update methods right after it changes ReplayManager. Awake wires the handlers and draws
 * the starting state, and SetInteractable refreshes everything after it toggles the controls.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class ReplayControllerPanel : MonoBehaviour
    {
        [SerializeField] private HopeButton roundButtonLeft;
        [SerializeField] private HopeButton roundButtonRight;
        [SerializeField] private HopeButton pauseButton;
        [SerializeField] private HopeButton shareButton;
        [SerializeField] private SpeedReplayLoopButton speedLoopButton;
        [SerializeField] private CollapsibleBar opponentDeckBar;
        
        [SerializeField] private Text roundText;
        [SerializeField] private Image pauseButtonIcon;
        [SerializeField] private Sprite pauseIcon;
        [SerializeField] private Sprite playIcon;
        [SerializeField] private ReplayBackButton backButton;

        private float lastReplaySpeed = 1f;

        private void Awake()
        {
            roundButtonLeft.ButtonClicked += OnRoundButtonLeftClicked;
            roundButtonRight.ButtonClicked += OnRoundButtonRightClicked;
            pauseButton.ButtonClicked += OnPauseButtonClicked;
            shareButton.ButtonClicked += OnShareButtonClicked;
            
            UpdateRoundText();
            UpdateRoundButton();
            UpdatePauseButtonIcon();
        }
        
        /// <summary>
        /// The opponent deck bar is shown and hidden together with the panel.
        /// </summary>
        public void SetActive(bool status)
        {
	        base.gameObject.SetActive(status);
	        opponentDeckBar.gameObject.SetActive(status);
        }

        public void SetInteractable(bool status)
        {
            roundButtonLeft.interactable = status;
            roundButtonRight.interactable = status;
            pauseButton.interactable = status;
            shareButton.interactable = status;
            speedLoopButton.interactable = status;
            opponentDeckBar.interactable = status;
            // Redraws from ReplayManager, because the replay state may have moved on while the
            // controls were disabled.
            Refresh();
        }

        private void Refresh()
        {
            UpdatePauseButtonIcon();
            UpdateRoundText();
            UpdateRoundButton();
        }

        private void OnShareButtonClicked()
        {
	        // Pauses so the replay stops advancing while the screenshot dialog is open. The icon
	        // then switches to play.
	        ReplayManager.Instance.SetPause(true);
            UpdatePauseButtonIcon();
            
            CameraToScreenshotDialog cameraToScreenshotDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<CameraToScreenshotDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(cameraToScreenshotDialog);
        }

        private void OnPauseButtonClicked()
        {
	        ReplayManager.Instance.TogglePause();
            UpdatePauseButtonIcon();
        }

        private void UpdatePauseButtonIcon()
        {
            // The icon shows the action a click would take: play while paused, pause while
            // running.
            if (ReplayManager.Instance.IsPaused)
            {
                pauseButtonIcon.sprite = playIcon;
            }
            else
            {
                pauseButtonIcon.sprite = pauseIcon;
            }
        }

        private void OnRoundButtonRightClicked()
        {
	        ReplayManager.Instance.ForwardToNextRound();
            UpdateRoundText();
            UpdateRoundButton();
        }

        private void OnRoundButtonLeftClicked()
        {
	        ReplayManager.Instance.BackwardToPrevRound();
            UpdateRoundText();
            UpdateRoundButton();
        }

        private void UpdateRoundText()
        {
	        var roundMessage = LocalizationKeyExtension.Get("replay/battle/round-message");
			// CurrentReplayRound counts from zero and is shown counting from one, so round 0 reads
			// as the localized message followed by 1.
			roundText.text = $"{roundMessage} {ReplayManager.Instance.CurrentReplayRound + 1}";
        }

        private void UpdateRoundButton()
        {
			int currentRound = ReplayManager.Instance.CurrentReplayRound;
			int maxRound = ReplayManager.Instance.MaxRound;

            // The left button shows only above round 0, and the right button only below MaxRound,
            // which acts as the last round index. With MaxRound 2 and current round 2, only the
            // left button shows.
            roundButtonLeft.gameObject.SetActive(currentRound > 0);
            roundButtonRight.gameObject.SetActive(currentRound < maxRound);
        }
    }
}
