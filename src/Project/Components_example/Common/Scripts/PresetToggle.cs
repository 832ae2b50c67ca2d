/*
 * A toggle that reports its serialized sequence ID through PresetChanged whenever it is switched
 * on; switching it off raises nothing.
 */
using System;
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class PresetToggle : TAToggle
    {
        #region Serialized Private Property
        [SerializeField]
        private int sequenceID;
        #endregion

        #region Public Event
        public event Action<int> PresetChanged;
        #endregion

        #region Public Property
        public int SequenceID
        {
            get => sequenceID;
            private set => sequenceID = value;
        }
        #endregion

        #region Unity
        protected override void Awake()
        {
            base.Awake();
            // Registered once in Awake, so each value change of this toggle reaches
            // OnValueChanged.
            onValueChanged.AddListener(OnValueChanged);
        }
        #endregion

        #region Private Functions
        private void OnValueChanged(bool isOn)
        {
            // The null check lets a toggle with no listeners switch silently.
            if (isOn && PresetChanged != null)
            {
                PresetChanged(sequenceID);
            }
        }               
        #endregion
    }
}
