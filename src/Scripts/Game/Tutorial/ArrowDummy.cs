using UnityEngine;
using UnityEngine.UI;
using Debug = TaltaTix.Debug;
using TaltaTix.Hope.UI.PowerUp;

namespace TaltaTix.Hope.UI.Tutorial
{
    public class ArrowDummy : MonoBehaviour
    {

    }
}
