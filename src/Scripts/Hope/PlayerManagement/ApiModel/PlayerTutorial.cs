/*
 * Holds a player's progress in one tutorial set, with a finished flag for each checkpoint keyed by
 * string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TaltaTix.Hope.Tutorial;

namespace TaltaTix.Hope.UserAuthentication
{

    public class PlayerTutorial
    {

        [JsonProperty("tutorial_set")]
        public TutorialSetType Set { get; set; }

        [JsonProperty("steps_from_checkpoint")]
        public Dictionary<string, bool> FinishedCheckpoints { get; set; }


    }
}
