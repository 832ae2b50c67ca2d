// Stand-in for Unity's Avatar: headless, a blank avatar asset with no bones; it stands for the one the model holds.
namespace UnityEngine
{
    public class Avatar : Object
    {
        internal Avatar()
        {
        }

        public bool isValid
        {
            get { return true; }
        }
    }
}
