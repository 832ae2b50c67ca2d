// The block results as the battle state controller names them: aliases of BattleHitInfo.BlockResultType.
namespace TaltaTix.Hope.MainGameplay
{
    public static class BlockResult
    {
        public const BattleHitInfo.BlockResultType NoBlock = BattleHitInfo.BlockResultType.NotBlocked;
    }
}
