/*
 * Defines the data a quick-menu popup is built from: ButtonData carries the label, callback and
 * ButtonType of one button, and the QuickMenuPopupConfig asset supplies the look of each
 * ButtonType and the tail layout for each Alignment. The popup matches a ButtonData to a
 * ButtonConfig by type and picks a DialogTailConfig by alignment, so each should appear once in
 * the asset.
 */
using System;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common.QuickMenu
{
	public class ButtonData
	{
		public ButtonData(ButtonType type, string text, Action action)
		{
			Type = type;
			Text = text;
			Action = action;
		}

		#region Property
		public ButtonType Type { get; private set; }
		public string Text { get; private set; }
		/// <summary>
		/// Invoked when the button is clicked, before the popup destroys itself.
		/// </summary>
		public Action Action { get; private set; }
		#endregion
	}

	[CreateAssetMenu(menuName = "HOPE/QuickMenuPopup")]
	public class QuickMenuPopupConfig : ScriptableObject
	{
		#region Serialized Field
		[SerializeField]
		private ButtonConfig[] buttonConfigs;

		/// <summary>
		/// Looked up with First by alignment, so an entry is needed for each Alignment the popup
		/// can choose.
		/// </summary>
		[SerializeField]
		private DialogTailConfig[] dialogtailConfigs;
		#endregion

		#region Property
		public ButtonConfig[] ButtonConfigs => buttonConfigs;

		public DialogTailConfig[] DialogTailConfig => dialogtailConfigs;
		#endregion
	}

	[Serializable]
	public class ButtonConfig
	{
		#region Serialized Field
		[SerializeField]
		private ButtonType type;

		[SerializeField]
		private Sprite sprite;

		[SerializeField]
		private Color color;

		[SerializeField]
		private bool isInteractable;
		#endregion

		#region Property
		public ButtonType Type => type;

		public Sprite Sprite => sprite;

		public Color Color => color;

		public bool IsInteractable => isInteractable;
		#endregion
	}

	[Serializable]
	public class DialogTailConfig
	{
		#region Serialized Field
		[SerializeField]
		private Alignment alignment;

		[SerializeField]
		private Vector2 anchorsMin;

		[SerializeField]
		private Vector2 anchorsMax;

		[SerializeField]
		private Vector2 pivot;

		[SerializeField]
		private float localXPos;
		#endregion

		#region Property
		public Alignment Alignment => alignment;
		public Vector2 AnchorsMin => anchorsMin;
		public Vector2 AnchorsMax => anchorsMax;
		public Vector2 Pivot => pivot;
		/// <summary>
		/// Written to the tail's anchoredPosition.x; its y is left as it is.
		/// </summary>
		public float LocalXPos => localXPos;
		#endregion
	}
}
