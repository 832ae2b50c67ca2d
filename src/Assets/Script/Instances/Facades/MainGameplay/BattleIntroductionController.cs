/*
 * Plays the pre-battle introduction. It opens a dialog showing the opponent while the camera holds
 * on the opponent, then shows the local player's info and hands the camera back over a timed
 * transition. After that it closes the dialog. Play starts the sequence once and returns its
 * coroutine so callers can wait on it. CleanUp runs when the sequence ends, or a caller can run it
 * to abort, which stops the coroutines, closes any open dialog and drops the references. All waits
 * are measured from the time the introduction started, using the settings' target times.
 */
using System.Collections;
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle.Introduction;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UI.BattleFlow;
using TaltaTix.Hope.UI.BattleFlow.Introduction;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.Battle.Introduction
{
    public class BattleIntroductionController : MonoBehaviour
    {
        [SerializeField] private BattleIntroductionSettings settings;

        private readonly IntroductionCameraPositionProvider cameraPositionProvider = new IntroductionCameraPositionProvider();

        private MainGameplay.Controller.PlayerController opponent;
        private BattleDataManager dataManager;
        
        private Coroutine playCoroutine;

        private IntroductionDialog introDialog;

        private float startTime;

        public bool IsPlaying => playCoroutine != null;

        public BattleIntroductionSettings Settings => settings;

        /// <summary>
        /// Returns null and plays nothing while a sequence is already running. The opponent is read
        /// from MainGameplayManager at call time, so the enemy controller must already exist.
        /// </summary>
        public Coroutine Play(BattleDataManager dataManager)
        {
            if (IsPlaying)
            {
                Debug.LogAssertion("Play introduction sequence while it is playing not allowed");
                return null;
            }

            this.dataManager = dataManager;
            
            opponent = MonoSingleton<MainGameplayManager>.Instance.EnemyController;
            
            cameraPositionProvider.Init(this);

            playCoroutine = StartCoroutine(PlayCoroutine());
            return playCoroutine;
        }

        public void CleanUp()
        {
            if (playCoroutine != null)
            {
                // StopAllCoroutines also stops the nested IntroductionCoroutine, which a stop of
                // playCoroutine alone would leave running.
                StopAllCoroutines();
                playCoroutine = null;
            }

            if (introDialog != null)
            {
                introDialog.Close();
                introDialog = null;
            }

            dataManager = null;
            opponent = null;
        }

        private IEnumerator PlayCoroutine()
        {
            yield return StartCoroutine(IntroductionCoroutine());

            CleanUp();
        }

        private IEnumerator IntroductionCoroutine()
        {
            startTime = Time.time;

            introDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<IntroductionDialog>();
            MonoSingleton<DialogManager>.Instance.ShowDialog(introDialog);

            opponent.LayeredAnimationController.PlayAnimation(AnimationLayer.Primary, AnimationState.IntroTransit,
                AnimStateParams.Default);
            
            FocusOnOpponent();
            
            introDialog.ShowOpponentInfo(dataManager.RemoteBattleData);

            // Waits until CameraTransitionStartTime seconds after the start, not for that many
            // seconds from here.
            yield return new WaitForSeconds(GetWaitDuration(settings.CameraTransitionStartTime));

            introDialog.ShowPlayerInfo(dataManager.LocalBattleData);

            float transitionDuration = GetWaitDuration(settings.CameraTransitionEndTime);
            // A null provider with a duration releases the opponent focus and moves the camera
            // back over transitionDuration seconds.
            MonoSingleton<MainGameplayManager>.Instance.CameraController.SetPositionProvider(null, transitionDuration);

            yield return new WaitForSeconds(GetWaitDuration(settings.IntroductionEndTime));

            introDialog.Close();
            introDialog = null;
        }

        private void FocusOnOpponent()
        {
            MonoSingleton<MainGameplayManager>.Instance.CameraController.SetPositionProvider(cameraPositionProvider, 0f);
            cameraPositionProvider.FocusOnOpponent();
        }
        
        /// <summary>
        /// Gives the time left until targetTime, measured from startTime. With a start at 10 s, a
        /// current time of 11.5 s and a target of 3 s, it returns 1.5 s. A target that has already
        /// passed gives zero or less, so the wait ends without extra delay.
        /// </summary>
        private float GetWaitDuration(float targetTime)
        {
            return targetTime - (Time.time - startTime);
        }
    }
}
