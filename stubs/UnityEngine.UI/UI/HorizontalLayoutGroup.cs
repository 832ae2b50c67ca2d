// Stand-in for Unity's UnityEngine.UI.HorizontalLayoutGroup: headless, no layout is computed.
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
