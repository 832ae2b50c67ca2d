// Stand-in for Xft's XWeaponTrail (a weapon swing trail effect): headless, holds the trail's ends and
// duration; nothing is drawn.
using UnityEngine;

namespace XftWeapon
{
    public class XWeaponTrail : MonoBehaviour
    {
        public Transform PointStart;
        public Transform PointEnd;
        public float TrailDuration;
    }
}
