using TaltaTix.Hope.UI.Common;
using UnityEngine;

namespace TaltaTix.Hope.UI.Shop
{
    /// <summary>
    /// Binds the generic curve item controller to emote icons without adding behaviour.
    /// </summary>
    class EmotesShopCurveItemController : CurveItemController<EmoteIconUI>
    {
    }
}
