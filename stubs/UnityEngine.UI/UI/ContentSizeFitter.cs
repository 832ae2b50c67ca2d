// Stand-in for Unity's UnityEngine.UI.ContentSizeFitter: headless, no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
    }
}
