// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData: headless event data of the event system.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
