/*
 * Measures how tall a UI Text would be when wrapped to a given width. It copies the Text's font
 * settings into a fresh TextGenerator and lets vertical overflow run free. CalculateHeight returns
 * that height, and FitHeight applies it to the Text's own RectTransform at its current width.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIExtension
{
	public static float CalculateHeight(this Text textComponent, float areaWidth)
	{
		var textGenerator = CalculateVertical(textComponent, areaWidth);
		return textGenerator.rectExtents.height;
	}

	public static void FitHeight(this Text textConponent)
	{
		var textGenerator = CalculateVertical(textConponent, textConponent.rectTransform.rect.width);

		textConponent.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, textGenerator.rectExtents.height);
	}

	public static TextGenerator CalculateVertical(this Text textComponent, float areaWidth)
	{
		// Extents with height 0 plus VerticalWrapMode.Overflow leave the height unbounded, while
		// HorizontalWrapMode.Wrap breaks lines at areaWidth. scaleFactor 1 measures in unscaled
		// units.
		var cachedTextGenerationSettings = new TextGenerationSettings
		{
			textAnchor = textComponent.alignment,
			generationExtents = new Vector2(areaWidth, 0),
            pivot = textComponent.rectTransform.pivot,
			richText = textComponent.supportRichText,
			font = textComponent.font,
			fontSize = textComponent.fontSize,
			fontStyle = textComponent.fontStyle,
			verticalOverflow = VerticalWrapMode.Overflow,
			horizontalOverflow = HorizontalWrapMode.Wrap,
			scaleFactor = 1.0f,
			lineSpacing = textComponent.lineSpacing,
			alignByGeometry = textComponent.alignByGeometry,
            updateBounds = true
		};

		var textGenerator = new TextGenerator();

		textGenerator.Populate(textComponent.text, cachedTextGenerationSettings);

		return textGenerator;
	}
}
