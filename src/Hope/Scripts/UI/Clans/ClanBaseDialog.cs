/*
 * Base for clan dialogs: they use the normal layer and are tagged "Clan", so
 * ClanUIUtils.CloseAllClanDialogs can close them together.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using System.Collections.Generic;
    using Dialog;

    public class ClanBaseDialog : BaseDialog
    {
        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        protected override IEnumerable<string> DefaultTags => new [] { "Clan" };
    }
}
