/*
 * Shows a cutscene video in a dialog and runs the callback when playback ends. If the cutscene has
 * no video URL, or it is a play-once cutscene already recorded in PlayerPrefs, the callback runs
 * at once and no dialog is shown.
 */
using System;
using TaltaTix.Hope.Cutscene;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public static class CutScenesPlayer
    {
        private const string playOnceSavePrefix = "VideoPlayed_";

        public static void Play(CutsceneIDs cutsceneID, Action callback)
        {
            if (string.IsNullOrEmpty(cutsceneID.GetVideoURL()))
            {
                callback?.Invoke();
                return;
            }
            else if (cutsceneID.IsPlayOnce)
            {
                var saveKey = playOnceSavePrefix + cutsceneID.Value;

                if (PlayerPrefs.HasKey(saveKey))
                {
                    callback?.Invoke();
                    return;
                }

                // The key is recorded before playback starts, so a skipped or failed play-once
                // cutscene still counts as played. Only the key's presence is checked.
                PlayerPrefs.SetString(saveKey, string.Empty);
            }

            var dialog = MonoSingleton<Dialog.DialogManager>.Instance.Factory.Create<CutScenesPlayerDialog>();
            MonoSingleton<Dialog.DialogManager>.Instance.ShowDialog(dialog);

            // Subscribed before Play, so a failure inside Play still reaches the callback.
            dialog.PlaybackCompleted += callback;
            dialog.Play(cutsceneID);
        }
    }
}
