/*
 * HopeButton subclass that overrides clicks without calling the base handler.
 */
using TaltaTix.Hope.UI.Common;

public class ButtonHelp : HopeButton
{
    protected override void OnClicked()
    {
    }
}
