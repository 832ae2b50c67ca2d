// Stand-in for Unity's PlayableDirector and DirectorWrapMode: headless. The timeline it plays is a blank asset of
// 0 s, so a played director reaches its end at the next frame; with wrap mode None it then stops, raising stopped
// (Hold keeps it playing at the end). It plays on Awake when playOnAwake is set.
using System;
using UnityEngine.Headless;

namespace UnityEngine.Playables
{
    public enum DirectorWrapMode
    {
        Hold = 0,
        None = 2
    }

    public class PlayableDirector : Behaviour, IEngineBehaviour
    {
        [SerializeField] private bool playOnAwakeValue = true;
        [SerializeField] private DirectorWrapMode wrapMode = DirectorWrapMode.Hold;
        private bool playing;
        private int playFrame;

        public event Action<PlayableDirector> stopped;

        public bool playOnAwake
        {
            get { return playOnAwakeValue; }
            set { playOnAwakeValue = value; }
        }

        public DirectorWrapMode extrapolationMode
        {
            get { return wrapMode; }
            set { wrapMode = value; }
        }

        public void Play()
        {
            playing = true;
            playFrame = Time.frameCount;
        }

        public void Stop()
        {
            if (!playing)
            {
                return;
            }
            playing = false;
            stopped?.Invoke(this);
        }

        void IEngineBehaviour.OnEngineAwake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        void IEngineBehaviour.OnEngineUpdate()
        {
            if (playing && Time.frameCount > playFrame && extrapolationMode == DirectorWrapMode.None)
            {
                Stop();
            }
        }
    }
}
