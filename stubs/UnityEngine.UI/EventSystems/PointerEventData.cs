// Stand-in for Unity's UnityEngine.EventSystems.PointerEventData: headless event data of the pointer of
// UnityEngine.Headless.UiConsole.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }
}
