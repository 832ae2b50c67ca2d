// Stand-in for Unity's UnityEngine.UI.ToggleGroup: headless. Its members are the active toggles whose
// group it is; at most one of them is on, and one is kept on unless allowSwitchOff.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff;

        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        protected override void Start()
        {
            base.Start();
            List<Toggle> toggles = ActiveToggles().ToList();
            if (!m_AllowSwitchOff && toggles.Count > 0 && !toggles.Any(t => t.isOn))
            {
                toggles[0].isOn = true;
            }
        }

        private IEnumerable<Toggle> ActiveToggles()
        {
            return FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive());
        }

        internal bool AnyOtherToggleOn(Toggle toggle)
        {
            return ActiveToggles().Any(t => t != toggle && t.isOn);
        }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in ActiveToggles().ToList())
            {
                if (other != toggle)
                {
                    other.Set(false);
                }
            }
        }
    }
}
