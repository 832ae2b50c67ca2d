/*
 * A tournament dialog tab toggle that raises TabChanged with its configured tab type only when
 * switched on, not off.
 */
using System;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;

namespace TaltaTix.Hope.UI.Clans.Tournament
{
	public class TournamentTab : TournamentBaseTab
	{
		[SerializeField] TournamentTabType tabType;

		public TournamentTabType TabType => tabType;

		public event System.Action<TournamentTabType> TabChanged;
		protected override void OnValueChanged(bool isOn)
		{
			base.OnValueChanged(isOn);
			if (isOn)
				TabChanged.InvokeIfNotNull(TabType);
		}

	}
}
