/*
 * An empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Tutorial
{
    public class ArrowDummy : MonoBehaviour
    {

    }
}
