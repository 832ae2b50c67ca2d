/*
 * A click raises OnButtonClicked when it has subscribers.
 */
namespace TaltaTix.Hope.UI.LootBox
{
	using System;
	using Common;

	public class OpenNextButton : HopeButton
	{
		public event Action OnButtonClicked;

		protected override void OnClicked()
		{
			if (this.OnButtonClicked != null)
			{
				this.OnButtonClicked();
			}
		}
	}
}
