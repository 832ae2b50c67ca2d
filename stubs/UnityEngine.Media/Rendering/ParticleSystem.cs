// Stand-in for Unity's ParticleSystem: headless, no particles are simulated or drawn; it keeps its start color and
// the main module's loop setting.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private Color startColorValue = Color.white;
        [SerializeField] private bool looping = true;

        public Color startColor
        {
            get { return startColorValue; }
            set { startColorValue = value; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get { return system.looping; }
                set { system.looping = value; }
            }
        }
    }
}
