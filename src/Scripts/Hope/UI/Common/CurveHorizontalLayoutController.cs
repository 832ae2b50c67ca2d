/*
 * Every frame, repositions each row tracked by the base layout controller through a UICurve, using
 * offsetLeft. Nothing happens until Init supplies a curve.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class CurveHorizontalLayoutController : BaseHorizontalLayoutController
    {
        [SerializeField]
        private int offsetLeft;
        
        private UICurve curve;

        public void Init(UICurve curve)
        {
            this.curve = curve;
        }

        private void Update()
        {
            if (curve == null)
            {
                return;
            }

            foreach (var h in horizontals)
            {
                // Item2 of each tracked entry is a transform whose world position is replaced.
                h.Item2.position = curve.GetCurvedPosition(h.Item2.position, offsetLeft);
            }
        }
    }
}
