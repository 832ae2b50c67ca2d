/*
 * A toggle that carries a data value of type T and raises DataChanged with that value whenever it
 * is switched on, while switching it off raises nothing.
 */
using System;

namespace TaltaTix.UI
{
    public abstract class BaseTAToggleWithEvent<T> : TAToggle
    {
        public event Action<T> DataChanged;

        public T Data { get; protected set; }

        protected BaseTAToggleWithEvent()
        {
        }

        public virtual void SetData(T data)
        {
            Data = data;
        }

        protected override void Awake()
        {
            base.Awake();
            onValueChanged.AddListener(OnValueChanged);
        }

        private void OnValueChanged(bool isOn)
        {
            // Only the on transition reports, so when a group swaps selection the newly selected
            // toggle fires and the one turned off stays silent.
            if (isOn && DataChanged != null)
            {
                DataChanged(Data);
            }
        }
    }
}
