/*
 * A dialog that plays a video URL into a RenderTexture sized to its RawImage, routing the audio
 * through a mixer group taken from the sound settings. Reaching the end of the video, pressing
 * skip, or having an empty URL all lead to OnPlaybackCompleted. That method closes the dialog and
 * then fires PlaybackCompleted.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Cutscene;
using TaltaTix.Hope.Sound;
using TaltaTix.Sound;
using TaltaTix.Sound.Config;
using TaltaTix.Sound.Enum;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Sound = TaltaTix.Hope.Sound;

namespace TaltaTix.Hope.UI.Common
{
    public class CutScenesPlayerDialog : BaseDialog
    {
        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

        /// <summary>
        /// Public delegate field, invoked on every completion path.
        /// </summary>
        public Action PlaybackCompleted;

        [SerializeField] private VideoPlayer videoPlayer;
        [SerializeField] private RawImage rawImage;
        [SerializeField] private HopeButton skipButton;
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private SoundTypeID.Serializable soundTypeID;
        
        private RenderTexture renderTexture;

        public void Play(CutsceneIDs cutsceneID)
        {
            Debug.Assert(!videoPlayer.isPlaying, cutsceneID.Value + " is already playing");
            
            var videoURL = cutsceneID.GetVideoURL();
            if (string.IsNullOrEmpty(videoURL))
            {
                this.OnPlaybackFailed();
                return;
            }

            var rect = rawImage.GetPixelAdjustedRect();
            // The texture size is the pixel-adjusted rect truncated to whole pixels, with no depth
            // buffer.
            this.renderTexture = new RenderTexture((int)rect.width, (int)rect.height, 0);
            rawImage.texture = renderTexture;
            videoPlayer.targetTexture = renderTexture;
            videoPlayer.source = VideoSource.Url;
            videoPlayer.url = videoURL;
            videoPlayer.Play();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            
            // Stops a video that is still running when the dialog closes, such as after a skip.
            if (videoPlayer.isPlaying)
            {
                videoPlayer.Stop();
            }
        }

        /// <summary>
        /// Prefers the sound type's mixer group and falls back to its group's. Volume is read once
        /// here, so later volume changes do not reach this source.
        /// </summary>
        private void Awake()
        {
            skipButton.ButtonClicked += OnSkipButtonClick;
            videoPlayer.loopPointReached += OnPlaybackCompleted;
            
            SoundType soundType = Singleton<SoundManager>.Instance.GetSoundType(soundTypeID);
            SoundGroup soundGroup = Singleton<SoundManager>.Instance.GetSoundGroup(soundTypeID);

            var mixerGroup = soundType.MixerGroup;
            if (mixerGroup == null)
            {
                mixerGroup = soundGroup.MixerGroup;
            }

            audioSource.outputAudioMixerGroup = mixerGroup;
            audioSource.volume = Singleton<SoundManager>.Instance.GetVolume(soundGroup.GroupID);
        }

        /// <summary>
        /// Adapter matching the loopPointReached signature, which the player raises when the video
        /// reaches its end.
        /// </summary>
        private void OnPlaybackCompleted(VideoPlayer videoPlayer)
        {
            OnPlaybackCompleted();
        }

        private void OnPlaybackFailed()
        {
            OnPlaybackCompleted();
        }

        private void OnSkipButtonClick()
        {
            OnPlaybackCompleted();
        }

        /// <summary>
        /// Closes first, so the callback runs with the dialog already closing and can open the next
        /// dialog.
        /// </summary>
        private void OnPlaybackCompleted()
        {   
            this.Close();
            
            PlaybackCompleted?.Invoke();
        }
    }
}
