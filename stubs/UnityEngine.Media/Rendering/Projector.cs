// Stand-in for Unity's Projector: headless, nothing is projected; a component with a transform.
namespace UnityEngine
{
    public class Projector : Behaviour
    {
    }
}
