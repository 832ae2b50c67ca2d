/*
 * Serializable settings for a highlight effect: its shape, rectangular or circular, and its X and
 * Y scale factors, both 1 by default.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.Tutorial
{
    [Serializable]
    public class HightlighterOption
    {
        [SerializeField]
        public Type HighligherType;
        [SerializeField]
        public float HighlighterScaleX = 1.0f;
        [SerializeField]
        public float HighlighterScaleY = 1.0f;

        public enum Type
        {
            Rectangular,
            Circular
        }
    }
}
