/*
 * Shows one clan's members in a pooled vertical list with an online-member count. Members are
 * sorted by role, then by PvP rating from high to low, then by earliest join. Init must run before
 * activation: it creates the item pool, stores the clan and viewer, subscribes to clan updates and
 * to the dialog's close event, and sets the join-request notification. Activation or a clan update
 * re-sorts the members, then either rebuilds the row layout or refreshes the rows. Closing the
 * dialog drops the subscriptions and clears the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Clans
{
  public class ClanMemberTab : BaseClanTab
  {
    private const string itemPoolName = "clan_member_item";
    [SerializeField]
    private float contentHeight;
    [SerializeField]
    [NotNull]
    private ClanMemberDisplayTypeButton displayTypeButton;
    [SerializeField]
    [NotNull]
    private ClanMemberRenderController renderController;
    [SerializeField]
    [NotNull]
    private RectTransform content;
    [SerializeField]
    [NotNull]
    private Text onlineClanMemberCountText;
    [SerializeField]
    [NotNull]
    private PoolObject itemPrefab;
    [SerializeField]
    private PoolOptions poolOption;
    private ClanDialogTabController tabController;
    private ClanMember viewer;
    private Clan clan;
    private List<ClanMember> clanMembers = new List<ClanMember>();
    private List<ClanMemberUIElement> clanMemberUIElements = new List<ClanMemberUIElement>();

    public void Init(Clan clan, ClanDialogTabController tabController)
    {
      // The pool is keyed by name and created only if absent, so later Inits reuse it. It must
      // exist before CreateClanMemberItem rents rows from it.
      MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists("clan_member_item", this.itemPrefab, this.poolOption);
      this.clan = clan;
      // Both clan events go to the same handler, which re-sorts and redraws the list.
      clan.ClanDataUpdated += new Action(this.OnClanDataUpdated);
      clan.MembersUpdated += new Action(this.OnClanDataUpdated);
      this.tabController = tabController;
      this.tabController.ClanDialog.DialogClosed += new DialogManager.DialogEventHandler(this.OnDialogClosed);
      // The viewer is null when the current player is not in this clan. The notification then
      // stays off, and rows are initialised with a null viewer.
      this.viewer = clan.GetMemberByID(CurrentPlayer.Profile.PlayerId);
      this.tabController.DisplayClanMemberNotification(this.viewer != null && this.viewer.CanAcceptJoinRequest() && this.HasJoinRequest());
      this.clanMemberUIElements.Clear();
    }

    public override void OnTabActivated()
    {
      if (this.clan == null)
        return;
      this.InitOrUpdateMemberPanel(this.clan);
      // The request dialog opens only when this clan has active join requests and the player's own
      // clan member may accept them.
      if (!this.HasJoinRequest() || !ClanSystem.Instance.PlayerClan.GetCurrentPlayerClanMember().CanAcceptJoinRequest())
        return;
      this.DisplayClanMemberRequestDialog();
    }

    public enum ClanMemberDisplayTypes
    {
      Overall,
      Tournament,
    }

    public void InitOrUpdateMemberPanel(Clan clan)
    {
      // A different member count needs a new row layout, while an equal count only reorders the
      // data and refreshes the rows. For example, 10 members becoming 11 rebuilds, but a rating
      // change among 10 members only refreshes.
      if (this.clanMembers.Count != clan.Members.Count)
      {
        // Sorted ascending by the Role enum value. Within a role, ratings 1500 and 1200 put 1500
        // first. Equal ratings put the earlier JoinTimestamp first.
        this.clanMembers = clan.Members.OrderBy<ClanMember, Role>(o => o.Role).ThenByDescending<ClanMember, long>(o => o.Data.PvpRating).ThenBy<ClanMember, DateTime>(o => o.Data.JoinTimestamp).ToList<ClanMember>();
        this.BuildContentPanel();
      }
      else
      {
        this.clanMembers = clan.Members.OrderBy<ClanMember, Role>(o => o.Role).ThenByDescending<ClanMember, long>(o => o.Data.PvpRating).ThenBy<ClanMember, DateTime>(o => o.Data.JoinTimestamp).ToList<ClanMember>();
        this.renderController.Refresh();
      }
      this.SetOnLineCountText(clan.GetOnlinePlayersCount());
    }

    public RectTransform CreateClanMemberItem(int index)
    {
      ClanMember member = this.clanMembers[index];
      // The rented element is parented under content and set up with the display type the button
      // currently shows.
      ClanMemberUIElement renderedObject = MonoSingleton<PoolManager>.Instance.RentObject("clan_member_item", this.content) as ClanMemberUIElement;
      renderedObject.Init(this.clan, this.viewer, member, this.displayTypeButton.CurrentDisplayType);
      // Tracked so that OnDisplayTypeChanged can switch every rendered element to a new type.
      this.clanMemberUIElements.Add(renderedObject);
      return renderedObject.GetComponent<RectTransform>();
    }

    public void RemoveItem(RectTransform item)
    {
      // When no PoolManager instance exists, the row is simply not returned.
      if (!MonoSingleton<PoolManager>.HasInstance)
        return;
      MonoSingleton<PoolManager>.Instance.ReturnObject(item.GetComponent<ClanMemberUIElement>());
    }

    private bool HasJoinRequest()
    {
      if (this.clan != null)
        return this.clan.GetActiveJoinClanRequests().Count > 0;
      return false;
    }

    private void DisplayClanMemberRequestDialog()
    {
      ClanMemberRequestDialog concreteDialog = MonoSingleton<DialogManager>.Instance.Factory.Create<ClanMemberRequestDialog>();
      concreteDialog.Init(this.clan, new Action(this.UpdateNotification));
      MonoSingleton<DialogManager>.Instance.ShowDialog(concreteDialog);
    }

    private void UpdateNotification()
    {
      this.tabController.DisplayClanMemberNotification(this.viewer != null && this.viewer.CanAcceptJoinRequest() && this.HasJoinRequest());
    }

    private void SetOnLineCountText(int clanMemberCount)
    {
      // The localized format string receives the online count as {0}.
      this.onlineClanMemberCountText.text = string.Format("clans/clan-info-dialog/tab/members/online".Get((LocalizationSourceData) null, true), clanMemberCount);
    }

    private void BuildContentPanel()
    {
      this.renderController.Clear();
      // Each member gets one row of the fixed height contentHeight.
      this.renderController.AddRowInfo(this.contentHeight, this.clanMembers.Count, null);
      this.renderController.InitContentSizeAndPosition();
    }

    private void Awake()
    {
      // This subscription is the counterpart of the removal in OnDialogClosed.
      this.displayTypeButton.DisplayTypeChanged += new Action<ClanMemberTab.ClanMemberDisplayTypes>(this.OnDisplayTypeChanged);
      this.displayTypeButton.SetTargetSound(Sound.SoundIDs.TabSwitch);
    }

    private void OnDialogClosed(BaseDialog dialog)
    {
      // The display-type subscription and the rows are cleared even when no clan was set. Clan
      // events are removed only when a clan exists.
      this.displayTypeButton.DisplayTypeChanged -= new Action<ClanMemberTab.ClanMemberDisplayTypes>(this.OnDisplayTypeChanged);
      this.renderController.Clear();
      if (this.clan == null)
        return;
      this.clan.ClanDataUpdated -= new Action(this.OnClanDataUpdated);
      this.clan.MembersUpdated -= new Action(this.OnClanDataUpdated);
    }

    private void OnDisplayTypeChanged(ClanMemberTab.ClanMemberDisplayTypes type)
    {
      // Only tracked elements are updated. Rows created later pick up the type through
      // CreateClanMemberItem.
      foreach (ClanMemberUIElement memberUiElement in this.clanMemberUIElements)
        memberUiElement.SetDisplayInfo(type);
    }

    private void OnClanDataUpdated()
    {
      this.InitOrUpdateMemberPanel(this.clan);
    }
  }
}
