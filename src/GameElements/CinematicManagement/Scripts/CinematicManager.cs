/*
 * Plays a cinematic by loading its scene on top of the current one, turning off the main scene's
 * audio listener and showing a CinematicDialog, then undoes all three when stopped. The loaded
 * scene hands over its timeline through SetPlayableDirector, which TimelineTracker calls in Awake.
 * The manager subscribes to that director's stopped event, so the timeline reaching its end ends
 * the cinematic through Stop. Play and Stop each log an assertion and return when called in the
 * wrong IsPlaying state. Reset clears the fields shared across a run and removes the stopped
 * subscription.
 */
using TaltaTix.Hope.UI.CinematicManagement;
using UnityEngine;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Dialog;
using TaltaTix.Hope.UserAuthentication;
using ExtrapolationMode = UnityEngine.Playables.DirectorWrapMode;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;
using PlayableDirector = UnityEngine.Playables.PlayableDirector;

namespace TaltaTix.Hope.CinematicManagement {
    public class CinematicManager : Singleton<CinematicManager> {
        /// <summary>
        /// Set only through SetPlayableDirector once the cinematic scene wakes up, so it stays null
        /// for a short time after Play.
        /// </summary>
        PlayableDirector director;
        CinematicScene playingScene;
        CinematicDialog dialog;
        AudioListener listener;

        public bool IsPlaying { get; private set; }

        public void Play(CinematicScene sceneName) {
            if (IsPlaying) {
                Debug.LogAssertion("Play while cinematic is still playing");
                return;
            }

            // Clears any director, dialog or listener left from an earlier run before new ones are
            // stored.
            Reset();
            IsPlaying = true;

            // disable Audio listener in main scene
            listener = Object.FindObjectOfType<AudioListener>();
            // The main scene may have no AudioListener; the null check covers that, and Stop
            // checks again before re-enabling it.
            if (listener != null) {
                listener.enabled = false;
            }

            SceneManager.LoadScene(sceneName.Value, LoadSceneMode.Additive);
            dialog = DialogManager.Instance.Factory.Create<CinematicDialog>();
            DialogManager.Instance.ShowDialog(dialog);

            playingScene = sceneName;
        }

        public void Stop() {
            if (!IsPlaying) {
                Debug.LogAssertion("Stop while cinematic is not playing");
                return;
            }

            // Cleared before director.Stop so that, if the stopped event reaches
            // OnTimelineStopped, its IsPlaying check skips a second Stop.
            IsPlaying = false;

            // stop playing, trigger signals
            director?.Stop();

            dialog?.Close();

            // Unloading is asynchronous, so the scene may still be present when Reset runs below.
            SceneManager.UnloadSceneAsync(playingScene.Value);

            // enable Audio listener in main scene
            if (listener != null) {
                listener.enabled = true;
            }

            Reset();
        }

        public void SetPlayableDirector(PlayableDirector director) {
            Debug.Assert(this.director == null, "Multiple PlayableDirector not supported");
            Debug.Assert(director != null, "Null PlayableDirector not supported");

            this.director = director;
            // With wrap mode None the director stops when the timeline ends instead of looping or
            // holding, which fires stopped and ends the cinematic.
            this.director.extrapolationMode = ExtrapolationMode.None;
            this.director.stopped += OnTimelineStopped;

            if (!director.playOnAwake) {
                // play if not play on awake
                director.Play();
            }
        }

        void OnTimelineStopped(PlayableDirector director) {
            if (IsPlaying) {
                Stop();
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the director so a later stop of the old director cannot
        /// call Stop on a new run.
        /// </summary>
        void Reset() {
            if (director != null) {
                director.stopped -= OnTimelineStopped;
                director = null;
            }

            playingScene = null;
            dialog = null;
            listener = null;
            IsPlaying = false;
        }
    }
}
