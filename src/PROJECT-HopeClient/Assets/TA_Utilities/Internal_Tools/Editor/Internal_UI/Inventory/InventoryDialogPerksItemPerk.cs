/*
 * Renders one perk row: an uppercased title with a colored (NOT ACTIVE) suffix when inactive, a
 * description, and a warning line. The row measures those heights at its own current width,
 * resizes itself vertically, and exposes the total for the parent list.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryDialogPerksItemPerk : MonoBehaviour
{
    [SerializeField] private Text title = default;
    [SerializeField] private Text description = default;
    [SerializeField] private Text notActiveWarning = default;
    [SerializeField] private Color notActiveColor;

    public float TotalElementHeight { get; private set; }

    public void Setup(string title, string description, bool isActive)
    {
        // Width is read once and used for every height measurement below.
        var perkWidth = gameObject.GetComponent<RectTransform>().rect.width;

        // ToHtmlStringRGB gives a six-digit hex string without alpha, so pure red becomes
        // <color=#FF0000>.
        this.title.text = isActive ? title.ToUpper() : $"{title.ToUpper()} <color=#{ColorUtility.ToHtmlStringRGB(notActiveColor)}>(NOT ACTIVE)</color>";
        this.title.FitHeight();

        this.description.text = description;
        this.description.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            this.description.CalculateHeight(perkWidth));

        notActiveWarning.gameObject.SetActive(!isActive);

        // The warning height counts only when the warning is shown.
        var notActiveWarningLenght = !isActive ? notActiveWarning.CalculateHeight(perkWidth) : 0;

        // This sum has no spacing or padding; the parent list adds those itself.
        TotalElementHeight = this.description.CalculateHeight(perkWidth) 
                             + this.title.CalculateHeight(perkWidth)
                             + notActiveWarningLenght;


        gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            TotalElementHeight);
    }
}
