/*
 * Shows a user's PVP rating and rank icon, and then the clan badge, name and role if the user
 * belongs to a clan. Clan details arrive through an asynchronous ClanSystem callback. On failure
 * that callback hides the clan panel and shows an error dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.PlayerProfile
{
	public class PlayerProfileCurveItemClanAndRating : MonoBehaviour
	{
		[SerializeField]
		private Image ratingIcon;

		[SerializeField]
		private Text ratingValue;

		[SerializeField]
		private GameObject clanPanel;

		[SerializeField]
		private ClanBadge clanBadge;

		[SerializeField]
		private Text clanName;

		[SerializeField]
		private Text clanRole;

		public void SetData(HopeUser user)
		{
			ratingValue.text = user.PVPRating.ToString();
			ratingIcon.sprite = user.GetPVPRank().GetRankSprite();

			// A null ClanID hides the clan panel without sending any request.
			if (user.ClanID != null)
			{
				// The clan panel keeps its previous state until this callback runs.
				Singleton<ClanSystem>.Instance.GetClanInfo(user.ClanID, (success, clanData) =>
					{
						if (success)
						{
							Clan clan = new Clan(clanData);
							if (clan != null)
							{
								clanPanel.SetActive(true);
								clanBadge.SetData(clan.Data.Badge);
								clanName.text = clan.Data.Name;
								// The role comes from the clan member entry whose ID matches this
								// user's PlayerId.
								clanRole.text = ClanLocalizationLookupHelper.GetRoleLocalization(clan.GetMemberByID(user.PlayerId).Role);
							}
						}
						else
						{
							clanPanel.SetActive(false);
							Common.HopeDialogHelper.ShowMessage("common/misc/error".Get(), "clans/common/error/failed-to-load-clan".Get());
						}
					});
			}
			else
			{
				clanPanel.SetActive(false);
			}
		}
	}
}
