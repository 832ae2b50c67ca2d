/*
 * Cycles the clan member list between its overall and tournament views, shows the current view's
 * localized name on its label and reports each change. Awake registers two entries with the base
 * loop button. Each entry's callback ends in FireTypeChanged, which updates the label and
 * CurrentDisplayType before it raises DisplayTypeChanged.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Hope.Clans;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Localization;
using TaltaTix.UI;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Utilities.Inspector;

namespace TaltaTix.Hope.UI.Clans
{
  public class ClanMemberDisplayTypeButton : HopeTextLoopButton
  {
    [SerializeField]
    [NotNull]
    private Text label;
    private const ClanMemberTab.ClanMemberDisplayTypes defaultDisplayType = ClanMemberTab.ClanMemberDisplayTypes.Overall;
    /// <summary>
    /// Both strings are localized once, when the component instance is created, and the label keeps
    /// that text from then on.
    /// </summary>
    private readonly Dictionary<ClanMemberTab.ClanMemberDisplayTypes, string> ClanTypeLocalizationLookup = new Dictionary<ClanMemberTab.ClanMemberDisplayTypes, string>()
    {
      {
        ClanMemberTab.ClanMemberDisplayTypes.Overall,
        "clans/clan-info-dialog/type/overall".Get((LocalizationSourceData) null, true)
      },
      {
        ClanMemberTab.ClanMemberDisplayTypes.Tournament,
        "clans/clan-info-dialog/type/tournament".Get((LocalizationSourceData) null, true)
      }
    };

    public event Action<ClanMemberTab.ClanMemberDisplayTypes> DisplayTypeChanged;

    public ClanMemberTab.ClanMemberDisplayTypes CurrentDisplayType { get; private set; }

    protected override void Awake()
    {
      base.Awake();
      // Entry order here is the cycle order: Overall first, then Tournament.
      this.Add(new List<StringLoopEntry>()
      {
        new StringLoopEntry{ entryData = this.ClanTypeLocalizationLookup[ClanMemberTab.ClanMemberDisplayTypes.Overall], entryCallback = new Action(this.OnSelectTypeOverall) },
        new StringLoopEntry{ entryData = this.ClanTypeLocalizationLookup[ClanMemberTab.ClanMemberDisplayTypes.Tournament], entryCallback = new Action(this.OnSelectTypeTournament) }
      });
      // The start state is set directly, without firing DisplayTypeChanged, so listeners get no
      // event for the initial Overall value.
      this.CurrentDisplayType = ClanMemberTab.ClanMemberDisplayTypes.Overall;
      this.label.text = this.ClanTypeLocalizationLookup[ClanMemberTab.ClanMemberDisplayTypes.Overall];
    }

    private void OnSelectTypeOverall()
    {
      this.FireTypeChanged(ClanMemberTab.ClanMemberDisplayTypes.Overall);
    }

    private void OnSelectTypeTournament()
    {
      this.FireTypeChanged(ClanMemberTab.ClanMemberDisplayTypes.Tournament);
    }

    private void FireTypeChanged(ClanMemberTab.ClanMemberDisplayTypes type)
    {
      // The label and property are updated before the event, so handlers that read
      // CurrentDisplayType see the new type.
      this.label.text = this.ClanTypeLocalizationLookup[type];
      this.CurrentDisplayType = type;
      // With no subscribers the event is null, and the state change still stands.
      if (this.DisplayTypeChanged == null)
        return;
      this.DisplayTypeChanged(type);
    }
  }
}
