namespace TaltaTix.Dialog
{
    /// <summary>
    /// Stack a dialog lives on; modal dialogs always stay above normal ones.
    /// </summary>
    public enum DialogLayer
    {
        Normal,
        Modal
    }
}
