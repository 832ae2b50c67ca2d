/*
 * HopeButton subclass whose click override does not call the base handler.
 */
using TaltaTix.Hope.UI.Common;

public class ButtonCutscene : HopeButton
{
    protected override void OnClicked()
    {

    }
}
