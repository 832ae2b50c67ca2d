/*
 * Binds the generic curve item controller to PlayerProfileCurveItem rows without adding any
 * members.
 */
using TaltaTix.Hope.UI.Common;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItemController : CurveItemController<PlayerProfileCurveItem>
	{
	}
}
