// Stand-in for Unity's UnityEngine.UI.MaskableGraphic: headless base of Text and Image.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
