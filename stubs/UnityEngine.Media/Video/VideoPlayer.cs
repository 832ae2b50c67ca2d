// Stand-in for Unity's VideoPlayer and VideoSource: headless, no frames are decoded or drawn. A video given by URL
// is not decoded here, so it is 0 s long: a played video reaches its end at the next frame, then raises
// loopPointReached and stops. Disabling the player stops it.
using UnityEngine.Headless;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1
    }

    public class VideoPlayer : Behaviour, IEngineBehaviour
    {
        [SerializeField] private VideoSource sourceValue;
        [SerializeField] private string urlValue;
        private bool playing;
        private int playFrame;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoSource source
        {
            get { return sourceValue; }
            set { sourceValue = value; }
        }

        public string url
        {
            get { return urlValue; }
            set { urlValue = value; }
        }

        public RenderTexture targetTexture { get; set; }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            if (isActiveAndEnabled && !playing)
            {
                playing = true;
                playFrame = Time.frameCount;
            }
        }

        public void Stop()
        {
            playing = false;
        }

        void IEngineBehaviour.OnEngineDisable()
        {
            Stop();
        }

        void IEngineBehaviour.OnEngineUpdate()
        {
            if (playing && Time.frameCount > playFrame)
            {
                Stop();
                loopPointReached?.Invoke(this);
            }
        }
    }
}
