/*
 * Extends Unity's GridLayoutGroup so that cell size follows from the container's rect, the row and
 * column counts, and a width-to-height ratio. RefreshGridSize schedules CalculateGridLayout for
 * the end of the frame. That method sets cellSize, can resize the container to fit every row, and
 * can stretch vertical spacing to fill spare height. OnEnable triggers the first calculation, and
 * isCalculatedGridLayout stops later enables from repeating it until RefreshGridSize is called
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI
{
    public class ResizeableGridLayout : GridLayoutGroup
    {
        [SerializeField]
        private bool panelFitToHeight;
        [SerializeField]
        private bool expandChildVertical;
        
        /// <summary>
        /// Cell width divided by cell height.
        /// </summary>
        [SerializeField]
        private float itemSizeRatio = 1f;

        private RectTransform rectTransform;
        private int itemPerRow;
        private int gridRow;
        
        private bool isCalculatedGridLayout;
        
        private Coroutine calculation;
        
        public void SetItemSizeRatio(float itemSizeRatio)
        {
            this.itemSizeRatio = itemSizeRatio;
        }

        /// <summary>
        /// Cancels any pending calculation so only the newest one runs. An inactive object cannot
        /// start coroutines, so nothing is scheduled then and the flag stays false until the next
        /// enable.
        /// </summary>
        public void RefreshGridSize()
        {
            if (calculation != null)
            {
                StopCoroutine(calculation);
            }
            isCalculatedGridLayout = false;
            if(gameObject.activeInHierarchy)
            {
                calculation = StartCoroutine(WaitingGridLayout());
            }
        }

        public void SetItemSizeRatioByCellSize()
        {
            // For example, a 200 by 100 cell gives a ratio of 2.
            itemSizeRatio = cellSize.x / cellSize.y;
        }

        private void ResizeVerticalPanel()
        {
            // Rows plus the gaps between them; 3 rows of 100 with spacing 10 give 320.
            float panelHeight = gridRow * cellSize.y + spacing.y * (gridRow - 1);
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, panelHeight);
        }

        private void ExpandChildVertical()
        {
            float childrenHeight = gridRow * cellSize.y;
            float freeSpace = rectTransform.rect.height - childrenHeight;

            // Spare height is spread over the gaps, so a height of 400 with 3 rows of 100 gives
            // spacing 50. A single row has no gap, and the row check also avoids dividing by zero.
            if (freeSpace > 0 && gridRow > 1)
            {
                float expandHeight = freeSpace / (gridRow - 1);
                spacing = new Vector2(spacing.x, expandHeight);
            }
        }
        
        private void CalculateGridLayout()
        {
            int childCount = transform.childCount;
            switch (constraint)
            {
                case Constraint.FixedColumnCount:
                    itemPerRow = constraintCount;
                    // For example, 3 columns and 7 children give 3 rows.
                    gridRow = Mathf.CeilToInt((float) childCount / itemPerRow);
                    break;
                case Constraint.FixedRowCount:
                    gridRow = constraintCount;
                    itemPerRow = Mathf.CeilToInt((float) childCount / gridRow);
                    break;
                case Constraint.Flexible:
                    // Not support currently
                    Debug.LogAssertion("Currenly grid resizeable layout not support flexible yet");
                    break;
            }
            
            Debug.Assert(gridRow > 0, "Grid row incorrect value");

            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
            float heightAvailableForChildren = rectTransform.rect.height - spacing.y * (gridRow - 1);
            float widthAvailableForChildren = rectTransform.rect.width - spacing.x * (itemPerRow - 1);

            // The width a cell would get if height decided the size, that is row height times the
            // ratio. Example: a 600 by 400 rect with spacing 10, 3 columns, 2 rows and ratio 1
            // leaves 580 and 390; 195 per cell times 3 exceeds 580, so width decides and cells
            // become about 193.3 square.
            float heightForWidthBaseCalculate = heightAvailableForChildren / gridRow * itemSizeRatio;
            Vector2 newSize;
            if (heightForWidthBaseCalculate * itemPerRow > widthAvailableForChildren)
            {
                // Base items size on width		
                float newWidth = widthAvailableForChildren / itemPerRow;
                float newHeight = newWidth / itemSizeRatio;
                newSize = new Vector2(newWidth, newHeight);
            }
            else
            {
                // Base items size on height
                float newHeight = heightAvailableForChildren / gridRow;
                newSize = new Vector2(heightForWidthBaseCalculate, newHeight);
            }
            cellSize = newSize;
            
            // The panel is resized only after cellSize is set, so it uses the new cell height.
            if (panelFitToHeight)
            {
                ResizeVerticalPanel();
            }
            if (expandChildVertical)
            {
                ExpandChildVertical();
            }
        }

        private System.Collections.IEnumerator WaitingGridLayout()
        {
            // Waiting for the end of the frame lets the RectTransform take its size for this frame
            // before it is measured.
            yield return new WaitForEndOfFrame();
            CalculateGridLayout();
            isCalculatedGridLayout = true;
        }

        /// <summary>
        /// Runs only in play mode, and only while no calculation has finished since the last
        /// RefreshGridSize.
        /// </summary>
        protected override void OnEnable()
        {
            // In case scene loading, not load gridlayout yet
            if (Application.isPlaying && !isCalculatedGridLayout)
            {
                RefreshGridSize();
            }
        }
    }
}
