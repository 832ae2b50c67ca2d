/*
 * Primary idle state that runs a single Idle action and allows the next card to be consumed when
 * it starts. It accumulates elapsed time only through UpdateRunTime calls, and Reset sets that
 * time back to zero.
 */
namespace TaltaTix.Hope.MainGameplay.PlayerBattleStates
{
	using TaltaTix.Hope.MainGameplay.PlayerBattleActions;
	using TrueSync;
	
	public class PlayerStateIdle : PlayerBattleState
	{
		public override bool IsPrimaryState { get { return true; } }
		public override PlayerBattleStateTypes StateType { get { return PlayerBattleStateTypes.Idle; } }
		
		public FP ElaspedTime { get; private set; }
		
		public PlayerStateIdle(PlayerBattleStateController playerBattleStateController) : base(playerBattleStateController)
		{ }

		public void UpdateRunTime(FP deltaTime)
		{
			ElaspedTime += deltaTime;
		}

		protected override void AddActions()
		{
			AddNextAction(new Idle());
		}
		
		protected override void OnStarting()
		{
			base.OnStarting();
			SetIsNextCardConsumptionAllowed(true);
		}

		protected override void Reset()
		{
			base.Reset();
			ElaspedTime = FP.Zero;
		}
	}
}
