/*
 * Keeps a RectTransform sized to a fraction of its parent's rect, optionally bounded by a minimum
 * and maximum, and runs in the editor as well; each axis is handled on its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ContentSizeInPrecents : MonoBehaviour
{
    #region Serialized
    [SerializeField]
    float widthMax;
    [SerializeField]
    float widthMin;
    [SerializeField]
    float widthPercents;

    [SerializeField]
    float heightMax;
    [SerializeField]
    float heightMin;
    [SerializeField]
    float heightPercents;
    #endregion
    #region Private
    RectTransform rectTransform;
    RectTransform parent;

    private float lastWidth;
    private float lastHeight;
    #endregion

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        parent = rectTransform.parent.GetComponent<RectTransform>();
    }

    private void Update()
    {
        var parentRect = parent.rect;
        // Percents are plain multipliers: a parent 800 wide with widthPercents 0.5 gives 400.
        var width = parentRect.width * widthPercents;
        var height = parentRect.height * heightPercents;

        // The check uses the unclamped sizes, so the RectTransform is only resized again when the
        // parent size or a percentage changes.
        if(width == lastWidth && height == lastHeight)
            return;

        lastWidth = width;
        lastHeight = height;


        // A zero min, max or percentage turns that bound, or that whole axis, off.
        if (widthMin != 0) width = Mathf.Max(width, widthMin);
        if (widthMax != 0) width = Mathf.Min(width, widthMax);
        if (widthPercents != 0) rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        if (heightMin != 0) height = Mathf.Max(height, heightMin);
        if (heightMax != 0) height = Mathf.Min(height, heightMax);
        if (heightPercents != 0) rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }

   
}
