/*
 * A button that leaves replay mode through ReplayManager and then calls SoundManager's StopAll.
 */
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.Battle;
using TaltaTix.Utilities;
using TaltaTix.Sound;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
	public class ExitReplayButton : HopeButton
	{

		protected override void OnClicked()
		{
			ReplayManager.Instance.ExitReplay();
			SoundManager.Instance.StopAll();
		}
	}
}
