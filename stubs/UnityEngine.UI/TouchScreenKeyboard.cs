// Stand-in for Unity's UnityEngine.TouchScreenKeyboard: headless, there is no on-screen keyboard, so none is
// ever opened; an InputField's keyboard stays null.
namespace UnityEngine
{
    public sealed class TouchScreenKeyboard
    {
        private TouchScreenKeyboard()
        {
        }

        public bool active
        {
            get { return false; }
        }

        public bool done
        {
            get { return false; }
        }

        public bool wasCanceled
        {
            get { return false; }
        }
    }
}
