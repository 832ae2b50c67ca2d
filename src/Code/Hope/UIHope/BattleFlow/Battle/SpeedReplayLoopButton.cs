/*
 * Cycles replay speed through 1x, 2x and 3x. It registers three entries with the base loop button,
 * and each entry pairs a sprite with a callback that sets ReplayManager's speed as a fixed-point
 * multiple of FP.One.
 */
using System.Collections.Generic;
using TaltaTix.Hope.UI.Common;
using TaltaTix.UI;
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class SpeedReplayLoopButton : HopeSpriteLoopButton
	{
		[SerializeField] private Sprite imageSpeed1;
		[SerializeField] private Sprite imageSpeed2;
		[SerializeField] private Sprite imageSpeed3;

		protected override void Awake()
		{
			// The base loop button is set up before the entries are added to it.
			base.Awake();

			Add(new List<SpriteLoopEntry>()
			{
				new SpriteLoopEntry()
				{
					entryData = this.imageSpeed1,
					entryCallback = delegate { this.ChangeSpeed(FP.One); }
				},
				new SpriteLoopEntry()
				{
					entryData = this.imageSpeed2,
					entryCallback = delegate { this.ChangeSpeed(FP.One * 2); }
				},
				new SpriteLoopEntry()
				{
					entryData = this.imageSpeed3,
					entryCallback = delegate { this.ChangeSpeed(FP.One * 3); }
				}
			});
		}

		private void ChangeSpeed(FP speed)
		{
			ReplayManager.Instance.SetSpeed(speed);
		}
	}
}
