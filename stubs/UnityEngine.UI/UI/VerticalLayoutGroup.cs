// Stand-in for Unity's UnityEngine.UI.VerticalLayoutGroup: headless, no layout is computed.
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
