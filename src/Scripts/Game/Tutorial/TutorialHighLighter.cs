/*
 * An abstract PoolObject subclass with no members; CircularHighlighter and RectangularHighlighter
 * derive from it.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Pooling;

namespace TaltaTix.Hope.UI.Tutorial
{
    public abstract class TutorialHighlighter : PoolObject
    {
    }
}
