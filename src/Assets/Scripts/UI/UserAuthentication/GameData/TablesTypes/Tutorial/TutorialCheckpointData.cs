/*
 * Holds one tutorial checkpoint row read from JSON, linking a checkpoint to its tutorial set, two
 * conditions, a screen and an optional priority.
 */
using Newtonsoft.Json;
using TaltaTix.Hope.Tutorial;

namespace TaltaTix.Hope.UserAuthentication
{
    public class TutorialCheckpointData
    {
        [JsonProperty("check_point")]
        public TutorialCheckpoint Checkpoint { get; private set; }

        [JsonProperty("tutorial_set")]
        public TutorialSetType Set { get; private set; }

        [JsonProperty("condition_a")]
        public TutorialCondition ConditionA { get; private set; }

        [JsonProperty("condition_b")]
        public TutorialCondition ConditionB { get; private set; }

        [JsonProperty("location")]
        public TutorialScreen Screen { get; private set; }

        /// <summary>
        /// Nullable, so a row without a priority value stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("priority")]
        public int? Priority { get; private set; }
    }
}
