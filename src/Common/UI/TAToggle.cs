using UnityEngine.UI;

namespace TaltaTix.UI
{
    /// <summary>
    /// TaltaTix base of the game's toggles (tabs, presets, filters).
    /// </summary>
    public class TAToggle : Toggle
    {
    }
}
