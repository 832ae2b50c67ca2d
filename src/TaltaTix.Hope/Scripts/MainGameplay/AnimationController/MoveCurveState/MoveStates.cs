/*
 * Per-weapon set of move-curve states, with a lookup by AnimationState that is built from States
 * on first access and then cached, so later list edits are not reflected. A duplicate State makes
 * Dictionary.Add throw.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
	public class MoveStates : ScriptableObject
	{
		[SerializeField]
		public AnimationWeaponSet WeaponSet;
		[SerializeField]
		public List<MoveCurveState> States;
		private Dictionary<AnimationState, MoveCurveState> lookup;
		public Dictionary<AnimationState, MoveCurveState> StatesLookup
		{
			get
			{
				if (this.lookup is null)
				{
					this.lookup = new Dictionary<AnimationState, MoveCurveState>(this.States.Count);
					for (int i = 0; i < this.States.Count; ++i)
					{
						this.lookup.Add(this.States[i].State, this.States[i]);
					}
				}
				return this.lookup;
			}
		}
	}
}
