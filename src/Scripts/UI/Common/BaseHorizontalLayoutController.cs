/*
 * Base component that keeps a list of horizontal layout groups paired with their RectTransforms
 * and records the content's starting vertical position. It does no layout itself and leaves the
 * use of these values to subclasses.
 */
using System.Collections.Generic;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Common
{
    public class BaseHorizontalLayoutController : MonoBehaviour
    {
        [SerializeField] protected RectTransform content;

        protected float currentContentY;
        protected List<System.Tuple<HorizontalLayoutGroup, RectTransform>> horizontals = new List<System.Tuple<HorizontalLayoutGroup, RectTransform>>();

        public void AddHorizontalLayoutGroup(HorizontalLayoutGroup group)
        {
            // The RectTransform is looked up once here so later users need not call GetComponent
            // again.
            horizontals.Add(new System.Tuple<HorizontalLayoutGroup, RectTransform>(group, group.GetComponent<RectTransform>()));
        }

        public void RemoveHorizontalLayoutGroup(HorizontalLayoutGroup group)
        {
            var index = horizontals.FindIndex(x => x.Item1 == group);
            // The group must be in the list: FindIndex returns -1 otherwise, and RemoveAt(-1)
            // throws ArgumentOutOfRangeException.
            horizontals.RemoveAt(index);
        }

        public void RemoveAllHorizontalLayoutGroup()
        {
            horizontals.Clear();
        }

        public void ClearHorizontalLayoutGroup()
        {
            horizontals.Clear();
        }

        private void Start()
        {
            currentContentY = content.anchoredPosition.y;
        }

        private void Awake()
        {
            Debug.Assert(content != null, "Content cannot be null");
        }
    }
}
