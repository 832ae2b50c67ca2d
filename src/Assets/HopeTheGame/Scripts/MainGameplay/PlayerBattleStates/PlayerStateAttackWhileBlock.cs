/*
 * Runs an attack as a secondary state beside the primary one. When it starts, it ends the primary
 * state unless the defense state is running a Block-category card, which lets the attack overlap a
 * block. Recovery is skipped while that block window is still active.
 */
namespace TaltaTix.Hope.MainGameplay.PlayerBattleStates
{
	using TaltaTix.Hope.UserAuthentication;
	using TaltaTix.Hope.MainGameplay.Model;

	public class PlayerStateAttackWhileBlock : PlayerStateAttack
	{
		public override bool IsPrimaryState { get { return false; } }
		public override PlayerBattleStateTypes StateType { get { return PlayerBattleStateTypes.AttackWhileBlock; } }

		public override bool ShouldSkipRecovery { 
			get { 
				return PlayerBattleStateController.DefenseState.IsRunning && PlayerBattleStateController.DefenseState.IsBlockActive; 
			}
		}
	
		public PlayerStateAttackWhileBlock(PlayerBattleStateController playerBattleStateController) : base(playerBattleStateController)
		{ }
		
		protected override void OnStarting()
		{
			base.OnStarting();
			StopNonBlockPrimaryState();
		}

		private void StopNonBlockPrimaryState()
		{
			PlayerBattleCard defenseCard = PlayerBattleStateController.DefenseState.CurrentCard;
			
			// IsRunning is tested first, so defenseCard is only read while defense runs. Parry and
			// Dodge cards do not count as blocking here, so their primary state is ended.
			bool isBlocking = PlayerBattleStateController.DefenseState.IsRunning && defenseCard.ActionsConfig.DefenseCategory == CardDefenseCategory.Block;
			
			if (!isBlocking)
			{
				PlayerBattleStateController.PrimaryState.EndState(true);
			}
		}
	}
}
