/*
 * Shows one statistic row: a label, and a float value formatted with float.ToString in the current
 * culture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItemStatsLine : MonoBehaviour
	{
		[SerializeField]
		private Text label;

		[SerializeField]
		private Text value;

		public void SetData(string name, float amount)
		{
			label.text = name;
			value.text = amount.ToString();
		}
	}
}
