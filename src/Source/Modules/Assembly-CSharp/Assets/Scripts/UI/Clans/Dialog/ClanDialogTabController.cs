/*
 * Switches a clan dialog between its home, card donation and member tabs, each driven by a toggle.
 * Awake maps each toggle to its handler and routes all three toggles' value changes into
 * OnToggleValueChanged. That method records the new selection, switches the other toggles off and
 * then calls every handler with its toggle's state. The handlers show the matching panel, set the
 * dialog's top-bar title and activate or deactivate the donation and member tabs. Init must run
 * after Awake, so that selecting the home toggle reaches these handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;
using TaltaTix.UI;
using TaltaTix.Hope.Clans;

namespace TaltaTix.Hope.UI.Clans
{
	public class ClanDialogTabController : MonoBehaviour
	{
		[SerializeField, NotNull]
		private TAToggle homeToggle;

		[SerializeField, NotNull]
		private TAToggle donationToggle;

		[SerializeField, NotNull]
		private TAToggle memberToggle;

		[SerializeField, NotNull]
		private GameObject homeTabContent;

		[SerializeField, NotNull]
		private CardDonationTab cardDonationTab;

		[SerializeField, NotNull]
		private ClanMemberTab clanMemberTab;

		[SerializeField, NotNull]
		private GameObject memberTabContent;

		[SerializeField, NotNull]
		private GameObject donationNotification;

		[SerializeField, NotNull]
		private GameObject clanMemberNotification;

		/// <summary>
		/// The toggle whose tab is shown; it stays null until a toggle is first switched on.
		/// </summary>
		private TAToggle currentSelectedToggle;
		private Dictionary<TAToggle, Action<bool>> toggles = new Dictionary<TAToggle, Action<bool>>();

		public ClanDialog ClanDialog
		{
			get;
			private set;
		}

		private Clan clan;
		private bool isClanMember;

		public void Init(ClanDialog clanDialog, Clan clan, bool isClanMember)
		{
			Debug.Assert(clan != null, "Clan cannot be null");

			this.clan = clan;
			this.isClanMember = isClanMember;

			// isClanMember and ClanDialog are assigned before the home toggle is switched on,
			// because the handlers reached from that toggle read both.
			ClanDialog = clanDialog;
			Toggle(homeToggle, true);

			// For non-members the donation toggle component is disabled and OnDonationToggled
			// ignores every call, so the donation tab is neither activated nor deactivated.
			if (isClanMember)
			{
				donationToggle.enabled = true;
				cardDonationTab.Init(clan, this);
			} 
			else
			{
				donationToggle.enabled = false;
			}

			clanMemberTab.Init(clan, this);
		}

		//This will only be called with player is a member
		public void DisplayCardDonationNotification(bool display)
		{
			donationNotification.SetActive(display);
		}

		//This will only be called with player is a member
		public void DisplayClanMemberNotification(bool display)
		{
			clanMemberNotification.SetActive(display);
		}

		private void Awake()
		{
			toggles = new Dictionary<TAToggle, Action<bool>>
			{
				{ homeToggle, OnHomeToggled},
				{ donationToggle, OnDonationToggled },
				{ memberToggle, OnMemberToggled }
			};

			homeToggle.onValueChanged.AddListener((isOn) => OnToggleValueChanged(homeToggle, isOn));
			donationToggle.onValueChanged.AddListener((isOn) => OnToggleValueChanged(donationToggle, isOn));
			memberToggle.onValueChanged.AddListener((isOn) => OnToggleValueChanged(memberToggle, isOn));
		}

		private void Toggle(TAToggle selectToggle, bool isOn)
		{
			selectToggle.isOn = isOn;
		}

		private void OnHomeToggled(bool isOn)
		{
			if (isOn)
			{
				// This relies on OnToggleValueChanged setting currentSelectedToggle before it
				// calls the handlers; with the old value, the previous tab's panel would stay
				// visible.
				UpdateTabContentPanelDisplay();
				ClanDialog.SetTopbarTitle(LocalizationKeyExtension.Get("common/top-bar/title-clan", null, true));
			}
		}

		private void OnDonationToggled(bool isOn)
		{
			// Only allow Donation Tab to be active when player is a Clan Member
			if (!isClanMember)
			{
				return;
			}

			if (isOn)
			{
				UpdateTabContentPanelDisplay();
				ClanDialog.SetTopbarTitle(LocalizationKeyExtension.Get("common/top-bar/title-donation", null, true));

				cardDonationTab.OnTabActivated();
			}
			else
			{
				cardDonationTab.OnTabDeactivated();
			}
		}

		private void OnMemberToggled(bool isOn)
		{
			if (isOn)
			{
				UpdateTabContentPanelDisplay();
				ClanDialog.SetTopbarTitle(LocalizationKeyExtension.Get("common/top-bar/title-member", null, true));

				clanMemberTab.OnTabActivated();
			}
			else
			{
				clanMemberTab.OnTabDeactivated();
			}
		}

		private void UpdateTabContentPanelDisplay()
		{
			homeTabContent.SetActive(currentSelectedToggle == homeToggle);
			cardDonationTab.gameObject.SetActive(currentSelectedToggle == donationToggle);
			memberTabContent.SetActive(currentSelectedToggle == memberToggle);
		}

		private void OnToggleValueChanged(TAToggle selectedToggle, bool isOn)
		{
			// Off events are ignored, including those raised when the loop below sets other
			// toggles' isOn to false, and so is picking the tab already shown.
			if (currentSelectedToggle == selectedToggle || isOn == false)
				return;
			
			currentSelectedToggle = selectedToggle;

			foreach (KeyValuePair<TAToggle, Action<bool>> pair in toggles)
			{
				// toggle on selected tab
				if (currentSelectedToggle == pair.Key)
				{
					pair.Key.image.gameObject.SetActive(true);
				}
				// toggle off unselected tab
				else
				{
					pair.Key.isOn = false;
					pair.Key.image.gameObject.SetActive(false);
				}

				// Each handler gets its toggle's state after the loop has changed it. Picking the
				// member tab while home is shown calls OnHomeToggled(false), which does nothing,
				// and OnDonationToggled(false), which deactivates the donation tab for members. It
				// also calls OnMemberToggled(true), which shows the member panel and activates
				// that tab.
				pair.Value?.Invoke(pair.Key.isOn);
			}
		}
	}
}
