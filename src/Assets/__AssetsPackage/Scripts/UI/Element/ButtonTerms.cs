/*
 * HopeButton subclass that replaces click handling, skipping the base handler.
 */
using TaltaTix.Hope.UI.Common;

public class ButtonTerms : HopeButton
{
    protected override void OnClicked()
    {
    }
}
