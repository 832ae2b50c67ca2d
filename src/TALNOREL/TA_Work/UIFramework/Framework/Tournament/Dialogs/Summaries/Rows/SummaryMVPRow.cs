/*
 * Regular MVP summary row. After the base setup fills it from the MVP info, it hides the message
 * area and shows the content area.
 */
using TaltaTix.Hope.Clans.Tournament;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
	public class SummaryMVPRow : BaseSummaryMVPRow
	{
        public override void Setup(MVPInfo mvpInfo)
        {
            base.Setup(mvpInfo);

            // Runs after base.Setup, so these visibility settings override whatever the base left.
            messageRoot.gameObject.SetActive(false);
            contentRoot.gameObject.SetActive(true);
        }
    }
}
