/*
 * A concrete TutorialHighlighter that adds no members to its pooled base.
 */
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Pooling;

namespace TaltaTix.Hope.UI.Tutorial
{
    public class CircularHighlighter : TutorialHighlighter
    {
    }
}
