/*
 * Derives from HopeButton and overrides its click handling.
 */
using TaltaTix.Hope.UI.Common;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans
{
    public class PVPRankButton : HopeButton
    {
        protected override void OnClicked()
        {
            Debug.Assert(false, "Not implemented!");
        }
    }
}
