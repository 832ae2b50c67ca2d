/*
 * Two game-server requests for tutorial progress: one creates a tutorial set for a player, the
 * other saves a reached checkpoint within a set. Each adds its IDs as named parameters, declares
 * no response model type and takes an optional response callback.
 */
using System;
using Newtonsoft.Json.Linq;
using TaltaTix.Backend;
using UnityEngine;

namespace TaltaTix.Hope.Tutorial
{
    public class CreateTutorialSet : GameRequest
    {
        public CreateTutorialSet(string playerId, string setId, Action<Response> response = null) : base(response)
        {
            // The asserts flag empty IDs in development; the parameters are added either way.
            Debug.Assert(!string.IsNullOrEmpty(playerId), "PlayerId must be set!");
            Debug.Assert(!string.IsNullOrEmpty(setId), "SetID must be set!");

            AddParameter("player_id", playerId);
            AddParameter("tutorial_set", setId);
        }

        public override Type ModelDataType => null;

        public override string ActionName => "create_tutorial_set";

        public override ConnectionType ConnectionType => ConnectionType.GameServer;
    }

    public class SaveTutorialCheckpoint : GameRequest
    {
        /// <summary>
        /// setId and checkpointId are plain strings, sent under tutorial_set and checkpoint_id.
        /// </summary>
        public SaveTutorialCheckpoint(string playerId, string setId, string checkpointId, Action<Response> response = null):
            base(response)
        {
            Debug.Assert(!string.IsNullOrEmpty(playerId), "PlayerId must be set!");
            Debug.Assert(!string.IsNullOrEmpty(checkpointId), "CheckpointID must be set!");
            Debug.Assert(!string.IsNullOrEmpty(setId), "SetID must be set!");

            AddParameter("player_id", playerId);
            AddParameter("tutorial_set", setId);
            AddParameter("checkpoint_id", checkpointId);
        }

        public override Type ModelDataType => null;

        public override string ActionName => "save_tutorial_checkpoint";

        public override ConnectionType ConnectionType => ConnectionType.GameServer;
    }
}
