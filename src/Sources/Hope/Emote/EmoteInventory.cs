/*
 * Wraps the emote list taken from the player's data in the constructor, and lets code find emotes
 * by game data ID, switch their active flag and list the active ones. Only SetEmoteActivation
 * raises an event itself. After AddEmote, the caller must call RaiseEmotesAdded to notify
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Emote
{
    public class EmoteInventory
    {
        private readonly PlayerData playerData;

        public List<PlayerEmote> PlayerEmotes { get; private set; }

        public event Action<PlayerEmote> EmoteAdded;
        public event Action<PlayerEmote> EmoteChanged;

        public EmoteInventory(PlayerData playerData)
        {
            PlayerEmotes = playerData.Emotes;
            this.playerData = playerData;
        }

        public PlayerEmote GetEmote(string emoteID)
        {
            // Returns the first emote whose GameDataID equals the ID, or null when none does.
            PlayerEmote playerActivatedEmote = null;

            foreach (var emote in PlayerEmotes)
            {
                if (emote.GameDataID == emoteID)
                {
                    playerActivatedEmote = emote;
                    break;
                }
            }
            return playerActivatedEmote;
        }

        public void SetEmoteActivation(string emoteID, bool isActive)
        {
            var playerEmote = GetEmote(emoteID);
            Debug.Assert(playerEmote != null, "Incorrect Emotes data");
            playerEmote.SetActive(isActive);
            RaiseEmotesChanged(playerEmote);
        }

        public List<PlayerEmote> CurrentActivatedEmotes()
        {
            // FindAll returns an empty list, not null, when no emote is active.
            List<PlayerEmote> result = PlayerEmotes.FindAll(element => element.IsActive);
            Debug.Assert(result != null, "Incorrect Emotes data");
            return result;
        }

        public void AddEmote(PlayerEmote emote)
        {
            Debug.Assert(emote != null, "Incorrect Emotes data");
            PlayerEmotes.Add(emote);
        }

        public void RaiseEmotesAdded(PlayerEmote emote)
        {
            Debug.Assert(emote != null, "Added emote should not be null");
            if (EmoteAdded != null)
                EmoteAdded(emote);
        }

        public void RaiseEmotesChanged(PlayerEmote emote)
        {
            Debug.Assert(emote != null, "Changed emote should not be null");
            if (EmoteChanged != null)
                EmoteChanged(emote);
        }
    }
}
