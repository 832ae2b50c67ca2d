/*
 * Placed in a cinematic scene, passes its serialized timeline director to the CinematicManager
 * singleton on Awake, so the manager can start it and end the cinematic when it stops.
 */
using UnityEngine;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using PlayableDirector = UnityEngine.Playables.PlayableDirector;

namespace TaltaTix.Hope.CinematicManagement {
    public class TimelineTracker : MonoBehaviour {
        [SerializeField] [NotNull]
        PlayableDirector timelineDirector;

        public PlayableDirector TimelineDirector => timelineDirector;

        void Awake() {
            Singleton<CinematicManager>.Instance.SetPlayableDirector(timelineDirector);
        }
    }
}
