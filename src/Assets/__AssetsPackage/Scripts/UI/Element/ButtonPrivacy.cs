/*
 * HopeButton subclass overriding click handling without calling the base one.
 */
using TaltaTix.Hope.UI.Common;

public class ButtonPrivacy : HopeButton
{
    protected override void OnClicked()
    {
    }
}
