// Stand-in for Unity's AudioSource: headless and silent. It keeps its settings; Play starts its clip, which plays
// until Stop, until the source is disabled or deactivated, or until the clip's end: clips are blank (0 s), so one
// that does not loop ends at the next frame.
using UnityEngine.Audio;
using UnityEngine.Headless;

namespace UnityEngine
{
    public class AudioSource : Behaviour, IEngineBehaviour
    {
        [SerializeField] private AudioClip clipValue;
        [SerializeField] private AudioMixerGroup mixerGroup;
        [SerializeField] private bool looping;
        [SerializeField] private float volumeValue = 1f;
        [SerializeField] private float pitchValue = 1f;
        [SerializeField] private float spatialBlendValue;
        [SerializeField] private float minDistanceValue = 1f;
        private bool playing;
        private int playFrame;

        public AudioClip clip
        {
            get { return clipValue; }
            set { clipValue = value; }
        }

        public bool loop
        {
            get { return looping; }
            set { looping = value; }
        }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = value; }
        }

        public float pitch
        {
            get { return pitchValue; }
            set { pitchValue = value; }
        }

        public float spatialBlend
        {
            get { return spatialBlendValue; }
            set { spatialBlendValue = value; }
        }

        public float minDistance
        {
            get { return minDistanceValue; }
            set { minDistanceValue = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return mixerGroup; }
            set { mixerGroup = value; }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        public void Play()
        {
            playing = clip != null && isActiveAndEnabled;
            playFrame = Time.frameCount;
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
            if (playing && (clip == null || (!loop && Time.frameCount > playFrame)))
            {
                playing = false;
            }
        }
    }
}
