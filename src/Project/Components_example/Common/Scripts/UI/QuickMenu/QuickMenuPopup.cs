/*
 * Builds and places a quick-menu popup beside a target RectTransform. Init reparents it above the
 * dialog container, sizes it to fit its buttons and message, places it and flips the tail when the
 * target is near a screen edge, then creates one button per ButtonData. Clicking a button runs its
 * action and destroys the popup, as does any left click outside the popup's area; both paths call
 * the optional destroy callback first.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Dialog;

namespace TaltaTix.Hope.UI.Common.QuickMenu
{
    public class QuickMenuPopup : MonoBehaviour
    {
        #region Serialized Field
        [SerializeField] 
        private QuickMenuPopupConfig config;

        [SerializeField] 
        private RectTransform dialogTail;

        [SerializeField] 
        private HorizontalLayoutGroup buttonLayoutGroup;

        [SerializeField] 
        private Text messageText;

        [SerializeField] 
        private QuickMenuButton buttonPrefab;

        [SerializeField] 
        private RectTransform rectTransform;

        [SerializeField] 
        private Vector2 popupAnchor;
        #endregion

        #region Private Field
        private float leftBorderX;
        private float rightBorderX;
        private float totalWidth;
        private float totalHeight;
        private Action onDestroy;
        #endregion

        #region Unity
        private void Awake()
        {
            totalWidth = 0;
        }
        #endregion

        #region Public Functions
        public void Init(ButtonData[] buttonDataArray, float offsetY, string message, RectTransform targetTransform)
        {
            transform.SetParent(DialogManager.Instance.transform);
            // Placed right after the dialog container among its siblings, so it draws over the
            // dialogs.
            transform.SetSiblingIndex(DialogManager.Instance.DialogContainer.GetSiblingIndex() + 1);
            totalHeight = rectTransform.rect.height;

            if (!string.IsNullOrEmpty(message))
            {
                messageText.text = message;
                messageText.gameObject.SetActive(true);
            }
            else
            {
                messageText.gameObject.SetActive(false);
            }

            // Width must be known before positioning, since the edge checks use half of
            // totalWidth.
            SetTotalWidth(GetMessageWidth(message), buttonDataArray.Length);
            SetPopupPosition(targetTransform, offsetY);
            rectTransform.sizeDelta = new Vector2(totalWidth, rectTransform.sizeDelta.y);
            GenerateButtons(buttonDataArray);
        }

        public void SetOnDestroyCallback(Action callback)
        {
            onDestroy = callback;
        }
        #endregion

        #region Private
        private void SetTotalWidth(float messageWidth, int buttonCount)
        {
            var buttonWidth = buttonPrefab.GetComponent<RectTransform>().rect.width;

            if (buttonCount >= 1)
            {
                // Three buttons 120 wide with spacing 10 give 380; with no buttons the earlier
                // totalWidth is kept.
                totalWidth = (buttonWidth * buttonCount) + 
                             (buttonLayoutGroup.spacing * (buttonCount - 1));
            }

            // The popup never gets narrower than the message or its own current rect.
            totalWidth = Mathf.Max(totalWidth, messageWidth, rectTransform.rect.width);
        }

        private void SetPopupPosition(RectTransform targetTransform, float offsetY)
        {
            // Moves from the target's pivot to the point that popupAnchor.x marks along its width.
            var localOffsetX = 
                (popupAnchor.x - targetTransform.pivot.x) * targetTransform.rect.width;

            // Screen.width is compared with the target's world x: with a 1080 screen, a target at
            // x 1000 and width 300, 1000 + 150 exceeds 1080, so the tail goes right and the popup
            // moves 150 left.
            if (targetTransform.transform.position.x + (totalWidth / 2) > Screen.width)
            {
                SetDialogTailPosition(Alignment.Right);
                localOffsetX -= (totalWidth / 2);
            }
            else if (targetTransform.transform.position.x - (totalWidth / 2) < 0)
            {
                SetDialogTailPosition(Alignment.Left);
                localOffsetX += (totalWidth / 2);
            }
            else
            {
                SetDialogTailPosition(Alignment.Middle);
            }

            transform.position = new Vector3(targetTransform.transform.position.x + localOffsetX, 
                targetTransform.transform.position.y + 
                ((popupAnchor.y - targetTransform.pivot.y) * targetTransform.rect.height) + offsetY, 
                targetTransform.transform.position.z);
        }

        private void SetDialogTailPosition(Alignment alignment)
        {
            // First throws if the config has no entry for this alignment.
            var dialogTailConfig = config.DialogTailConfig
                .Where(x => x.Alignment == alignment).First();

            dialogTail.anchorMin = dialogTailConfig.AnchorsMin;
            dialogTail.anchorMax = dialogTailConfig.AnchorsMax;
            dialogTail.pivot = dialogTailConfig.Pivot;

            dialogTail.anchoredPosition = new Vector2(dialogTailConfig.LocalXPos, 
                dialogTail.anchoredPosition.y);
        }

        private float GetMessageWidth(string message)
        {
            var generator = new TextGenerator();
            var generateSetting = messageText.GetGenerationSettings(messageText.rectTransform.rect.size);
            // Measured with messageText's current settings, so the width reflects its font and
            // size.
            return generator.GetPreferredWidth(message, generateSetting);
        }

        private void GenerateButtons(ButtonData[] buttonDataArray)
        {
            foreach (var buttonData in buttonDataArray)
            {
                var button = Instantiate(buttonPrefab, buttonLayoutGroup.transform);
                // FirstOrDefault gives null when no ButtonConfig has this type.
                button.Init(buttonData.Text, config.ButtonConfigs
                    .Where(x => x.Type == buttonData.Type).FirstOrDefault());

                button.ButtonClicked += () =>
                {
                    // The action runs before the popup is destroyed and the destroy callback
                    // fires.
                    buttonData.Action();
                    DestroyPopup();
                };
            }
        }

        private void DestroyPopup()
        {
            onDestroy?.Invoke();
            Destroy(gameObject);
        }
        #endregion

        #region Update
        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The hit box spans half of totalWidth either side of the popup's x and
                // totalHeight downward from its y, so it matches the drawn popup when the pivot is
                // at the top centre; clicks on the buttons fall inside it.
                if (Input.mousePosition.x <= transform.position.x + (totalWidth / 2) &&
                    Input.mousePosition.x >= transform.position.x - (totalWidth / 2) &&
                    Input.mousePosition.y <= transform.position.y &&
                    Input.mousePosition.y >= transform.position.y - totalHeight)
                {
                    return;
                }

                DestroyPopup();
            }
        }
        #endregion
    }
}
