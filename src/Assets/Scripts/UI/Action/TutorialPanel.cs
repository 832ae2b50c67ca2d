/*
 * Controls a tutorial overlay in UI space, made of one arrow, a title-only info panel, a
 * title-and-message info panel and a next button. ShowInfoPanel shows one of the panels and
 * records it as ActivePanel. SetArrow or SetArrowAbove then point the arrow at a target.
 * MoveInfoPanelToArrow attaches the active panel to the arrow; it reads ActivePanel, so a panel
 * must be shown first. ShowNextButton subscribes a callback and turns on the button text of
 * whichever panel is active. Reset hides everything and clears ActivePanel, and it runs on Awake.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.UI.Tutorial
{
    public class TutorialPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform arrow;
        [SerializeField] private InfoPanel infoPanel;
        [SerializeField] private InfoPanelWithTitle infoPanelWithTitle;
        [SerializeField] private TutorialNextButton nextButton;
        private const float nextButtonPadding = 20;
        /// <summary>
        /// Gap in anchored units between the target's top edge and the arrow's bottom, used by
        /// SetArrowAbove.
        /// </summary>
        [SerializeField] private float arrowVerticalOffset = 10f;

        /// <summary>
        /// The panel shown most recently by ShowInfoPanel, or null after Reset.
        /// MoveInfoPanelToArrow and ShowNextButton act on it.
        /// </summary>
        public RectTransform ActivePanel { get; private set; }

        public enum ArrowPointingDirection { Top, Bottom, Left, Right }
        public enum PanelAlignment
        {
            Center, Left, Right, Top, Bottom
        }

        private void Awake()
        {
            Reset();
        }

        /// <summary>
        /// Returns to the base state: root active, both info panels, the arrow and the next button
        /// hidden, and no active panel. Handlers already added to nextButton.ButtonClicked stay
        /// subscribed.
        /// </summary>
        public void Reset()
        {
            Enable();
            HideInfoPanel();
            arrow.gameObject.SetActive(false);
            nextButton.gameObject.SetActive(false);
            ActivePanel = null;
        }

        /// <summary>
        /// Uses an ArrowDummy under the target when one exists, copying both its position and
        /// rotation. Otherwise it falls back to SetArrowAbove, which moves the arrow but leaves its
        /// previous rotation in place.
        /// </summary>
        public void SetArrow(Transform parent)
        {
            arrow.gameObject.SetActive(true);
            Transform arrowDummyTrans = FindArrowDummy(parent);

            if (arrowDummyTrans)
            {
                arrow.position = arrowDummyTrans.position;
                arrow.rotation = arrowDummyTrans.rotation;
            }
            else
            {
                SetArrowAbove(parent);
            }
        }

        public void SetArrowPointingDirection(ArrowPointingDirection direction)
        {
            // Resets to identity before turning, so the result does not depend on any earlier
            // rotation. Bottom is the unrotated pose, and Top turns it 180 degrees.
            arrow.rotation = new Quaternion(0, 0, 0, 1);
            switch (direction)
            {
                case ArrowPointingDirection.Top:
                    arrow.Rotate(new Vector3(0f, 0f, 180f));
                    break;
                case ArrowPointingDirection.Bottom:
                    arrow.Rotate(new Vector3(0f, 0f, 0f));
                    break;
                case ArrowPointingDirection.Left:
                    arrow.Rotate(new Vector3(0f, 0f, -90f));
                    break;
                case ArrowPointingDirection.Right:
                    arrow.Rotate(new Vector3(0f, 0f, 90f));
                    break;
                default:
                    break;
            }
        }

        public void SetArrowAsLastSibling()
        {
            // Later siblings render over earlier ones in Unity UI, so this draws the arrow on top.
            arrow.SetAsLastSibling();
        }

        public Transform FindArrowDummy(Transform parent)
        {
            // Searches the target itself and its active children; returns null if no ArrowDummy is
            // found.
            ArrowDummy arrowDummy = parent.GetComponentInChildren<ArrowDummy>();
            return arrowDummy ? arrowDummy.transform : null;
        }

        public void SetArrow(Transform gameObject, float xOffset, float yOffset, float rotationDegree = 0f)
        {
            arrow.gameObject.SetActive(true);
            RectTransform rect = gameObject.GetComponent<RectTransform>();
            Vector3 center;
            float width, height;
            CalculateOffsets(rect, out center, out width, out height);

            // Centring the pivot makes the offsets and the rotation act on the arrow's middle.
            arrow.pivot = new Vector2(0.5f, 0.5f);
            arrow.position = gameObject.position;
            // Places the arrow on the target's pivot in world space, then shifts it in the
            // parent's anchored units. With xOffset 0 and yOffset 50, the arrow sits 50 units
            // above the target's pivot.
            arrow.anchoredPosition += new Vector2(xOffset, yOffset);
            // Sets an absolute z angle, replacing any rotation set earlier.
            arrow.eulerAngles = new Vector3(0f, 0f, rotationDegree);
        }

        public void DisplayArrowWithText(Transform gameObject, float xOffset, float yOffset, float arrowRotationDegree, string title, string message = null)
        {
            // A null message here selects the title-only panel, which is always centred.
            SetArrow(gameObject, xOffset, yOffset, arrowRotationDegree);
            ShowInfoPanel(title, message, PanelAlignment.Center);
        }

        /// <summary>
        /// Shows the title-only panel when message is null and the titled panel otherwise. It hides
        /// that panel's button text until ShowNextButton runs, aligns it, and draws it above its
        /// siblings. The other panel is left as it was.
        /// </summary>
        public void ShowInfoPanel(string title, string message = null, PanelAlignment alignment = PanelAlignment.Center)
        {
            if (message == null)
            {
                infoPanel.Show(title);
                infoPanel.DisplayButtonText(false);
                ActivePanel = infoPanel.GetRectTransform();
            }
            else
            {
                infoPanelWithTitle.Show(title, message);
                infoPanelWithTitle.DisplayButtonText(false);
                ActivePanel = infoPanelWithTitle.GetRectTransform();
            }

            AlignPanel(ActivePanel, alignment);
            ActivePanel.SetAsLastSibling();
        }

        // Works with Rect Transform Panel. Needs tweaks for non-Rect Transform Panel.
        public void MoveInfoPanelToArrow(PanelAlignment panelPosition = PanelAlignment.Top, float pivotX = 0.5f, float pivotY = 0.5f)
        {
            // Anchors the panel at the arrow's anchorMin point so that both anchored positions
            // share one origin. This matches only while the arrow's anchors form a single point.
            ActivePanel.anchorMin = new Vector2(arrow.anchorMin.x, arrow.anchorMin.y);
            ActivePanel.anchorMax = new Vector2(arrow.anchorMin.x, arrow.anchorMin.y);
            ActivePanel.pivot = new Vector2(pivotX, pivotY);

            float arrowHalfWidth = arrow.rect.width / 2;
            float arrowHalfHeight = arrow.rect.height / 2;
            Vector2 newPosition = arrow.anchoredPosition;

            float panelHalfHeight = ActivePanel.rect.height / 2;
            float panelHalfWidth = ActivePanel.rect.width / 2;

            // Puts the panel's centre edge to edge beside the arrow's centre, which holds with
            // pivot 0.5, 0.5. For Top, with the arrow at y 100 and 40 high and a panel 200 high,
            // the panel lands at y 100 + 100 + 20 = 220. Center only logs an assertion.
            switch (panelPosition)
            {
                case PanelAlignment.Bottom:
                    ActivePanel.anchoredPosition = new Vector2(newPosition.x, newPosition.y - panelHalfHeight - arrowHalfHeight);
                    break;
                case PanelAlignment.Left:
                    ActivePanel.anchoredPosition = new Vector2(newPosition.x - panelHalfWidth - arrowHalfWidth, newPosition.y);
                    break;
                case PanelAlignment.Right:
                    ActivePanel.anchoredPosition = new Vector2(newPosition.x + panelHalfWidth + arrowHalfWidth, newPosition.y);
                    break;
                case PanelAlignment.Top:
                    ActivePanel.anchoredPosition = new Vector2(newPosition.x, newPosition.y + panelHalfHeight + arrowHalfHeight);
                    break;
                default:
                    Debug.LogAssertion("Panel Alignment not supproted");
                    break;
            }
        }

        public void HideInfoPanel()
        {
            // If either panel reference is missing, neither panel is hidden.
            if (infoPanel == null || infoPanelWithTitle == null)
            {
                return;
            }

            infoPanel.Hide();
            infoPanelWithTitle.Hide();
        }

        public void HideArrow()
        {
            arrow.gameObject.SetActive(false);
        }

        public void ShowNextButton(Action clicked)
        {
            // Puts the next button on top of everything.
            nextButton.gameObject.SetActive(true);
            nextButton.transform.SetAsLastSibling();
            // Nothing in this class removes handlers, so calling this twice with the same callback
            // subscribes it twice.
            nextButton.ButtonClicked += clicked;

            // With no active panel only the button appears; otherwise the button text of the
            // active panel is turned on.
            if (ActivePanel == null)
            {
                return;
            }

            // Tells the panels apart by RectTransform reference; any active panel other than the
            // title-only one lights the titled panel's text.
            if (ActivePanel == infoPanel.GetRectTransform())
            {
                infoPanel.DisplayButtonText(true);
            }
            else
            {
                infoPanelWithTitle.DisplayButtonText(true);
            }
        }

        public void Enable()
        {
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            // Unity's overloaded == reports a destroyed object as null, so this covers calls made
            // after the object was destroyed.
            Debug.Assert(gameObject != null, "TutorialPanel is null, don't call this if the parent dialog is already closed!");
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }
        }

        public void SetArrowAbove(Transform gameObj)
        {
            arrow.gameObject.SetActive(true);
            RectTransform rect = gameObj.GetComponent<RectTransform>();
            Vector3 center;
            float width, height;
            CalculateOffsets(rect, out center, out width, out height);

            arrow.position = gameObj.position;
            // Lifts the arrow from the target's pivot by the rect centre offset, half the target's
            // height, arrowVerticalOffset and half the arrow's height. With a centred arrow pivot,
            // the arrow's bottom then sits arrowVerticalOffset above the target's top. For a
            // target 100 high centred on its pivot, an arrow 40 high and offset 10, the lift is 0
            // + 10 + 50 + 20 = 80.
            arrow.anchoredPosition += new Vector2(rect.rect.center.x, rect.rect.center.y + arrowVerticalOffset + height + arrow.rect.height / 2);
        }

        /// <summary>
        /// Sets anchors, pivot and anchored position together so the panel's matching edge meets
        /// the parent's edge. Left and Right keep the vertical anchor taken from anchorMin and the
        /// current y offset. Top and Bottom keep the horizontal anchor and reset x to zero.
        /// </summary>
        private void AlignPanel(RectTransform panel, PanelAlignment alignment)
        {
            switch (alignment)
            {
                case PanelAlignment.Center:
                    panel.anchorMin = new Vector2(0.5f, 0.5f);
                    panel.anchorMax = new Vector2(0.5f, 0.5f);
                    panel.pivot = new Vector2(0.5f, 0.5f);
                    panel.anchoredPosition = new Vector2(0f, 0f);
                    break;
                case PanelAlignment.Left:
                    panel.anchorMin = new Vector2(0f, panel.anchorMin.y);
                    panel.anchorMax = new Vector2(0f, panel.anchorMin.y);
                    panel.pivot = new Vector2(0f, panel.pivot.y);
                    panel.anchoredPosition = new Vector2(0f, panel.anchoredPosition.y);
                    break;
                case PanelAlignment.Right:
                    panel.anchorMin = new Vector2(1f, panel.anchorMin.y);
                    panel.anchorMax = new Vector2(1f, panel.anchorMin.y);
                    panel.pivot = new Vector2(1f, panel.pivot.y);
                    panel.anchoredPosition = new Vector2(0f, panel.anchoredPosition.y);
                    break;
                case PanelAlignment.Top:
                    panel.anchorMin = new Vector2(panel.anchorMin.x, 1f);
                    panel.anchorMax = new Vector2(panel.anchorMin.x, 1f);
                    panel.pivot = new Vector2(panel.pivot.x, 1f);
                    panel.anchoredPosition = new Vector2(0f, 1f);
                    break;
                case PanelAlignment.Bottom:
                    panel.anchorMin = new Vector2(panel.anchorMin.x, 0f);
                    panel.anchorMax = new Vector2(panel.anchorMin.x, 0f);
                    panel.pivot = new Vector2(panel.pivot.x, 0f);
                    panel.anchoredPosition = new Vector2(0f, 0f);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns half the width and half the height, not the full size, plus the rect's centre in
        /// the parent's anchored space. SetArrowAbove uses the half height to clear the target's
        /// top edge.
        /// </summary>
        private void CalculateOffsets(RectTransform rectTranform, out Vector3 center, out float width, out float height)
        {
            width = rectTranform.rect.width / 2;
            height = rectTranform.rect.height / 2;
            center = rectTranform.anchoredPosition + rectTranform.rect.center;
        }
    }
}
