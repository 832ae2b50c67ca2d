// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: headless. Holds the selected object; the
// pointer is over an object only while UnityEngine.Headless.UiConsole clicks it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private GameObject selected;

        private static readonly List<EventSystem> systems = new List<EventSystem>();

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        internal GameObject PointerOver { get; set; }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public void SetSelectedGameObject(GameObject selectedObject)
        {
            if (selected == selectedObject)
            {
                return;
            }
            GameObject previous = selected;
            selected = selectedObject;
            BaseEventData eventData = new BaseEventData(this);
            if (previous != null)
            {
                foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
                {
                    handler.OnDeselect(eventData);
                }
            }
        }

        public bool IsPointerOverGameObject()
        {
            return PointerOver != null;
        }

        // The console's click is the stand-in's one pointer, whichever mouse or finger id is asked for.
        public bool IsPointerOverGameObject(int pointerId)
        {
            return IsPointerOverGameObject();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }
}
