/*
 * A marker component for the heading of the statistics section, with no behaviour of its own.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItemStatsTitle : MonoBehaviour
	{
	}
}
