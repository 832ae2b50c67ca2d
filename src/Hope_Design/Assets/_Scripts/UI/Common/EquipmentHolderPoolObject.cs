/*
 * Pool entry that gives access to the EquipmentHolder on the same object.
 */
using TaltaTix.Pooling;

namespace TaltaTix.Hope.UI.Common
{
    class EquipmentHolderPoolObject : PoolObject
    {
        private EquipmentHolder equipmentHolder;

        public EquipmentHolder EquipmentHolderObject
        {
            get
            {
                // Looked up on first access and cached for later calls.
                if (equipmentHolder == null)
                {
                    equipmentHolder = GetComponent<EquipmentHolder>();
                }

                return equipmentHolder;
            }
        }
    }
}
