// Replacement for Photon TrueSync's TSTransform: the simulated position and rotation (FP) of a GameObject,
// mirrored to its Unity Transform for whatever reads that.
using UnityEngine;

namespace TrueSync
{
    public class TSTransform : MonoBehaviour
    {
        [SerializeField]
        private TSVector simulatedPosition = TSVector.zero;

        [SerializeField]
        private TSQuaternion simulatedRotation = TSQuaternion.identity;

        public TSVector position
        {
            get
            {
                return simulatedPosition;
            }

            set
            {
                simulatedPosition = value;
                transform.position = new Vector3((float)value.x, (float)value.y, (float)value.z);
            }
        }

        public TSQuaternion rotation
        {
            get
            {
                return simulatedRotation;
            }

            set
            {
                simulatedRotation = value;
                transform.rotation = new Quaternion((float)value.x, (float)value.y, (float)value.z, (float)value.w);
            }
        }
    }
}
