// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder: headless, no layout is computed (nothing is drawn),
// so a rebuild leaves the RectTransforms as they were set.
namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
