/*
 * Shows a user's name and level, with the level converted through ToString, in two text fields.
 */
using UnityEngine;
using UnityEngine.UI;

using TaltaTix.Localization;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItemPlayerData : MonoBehaviour
	{
		[SerializeField]
		private Text playerLevel;

		[SerializeField]
		private Text playerName;

		public void SetData(HopeUser user)
		{
			playerName.text = user.Name;
			playerLevel.text = user.Level.ToString();
		}
	}
}
