/*
 * Enumerates attack sources, hit directions, hit strengths and hit types for battle hit data.
 */
namespace TaltaTix.Hope.Battle
{
    public enum HitAttackType
    {
        Weapon,
        Kick,
        Shield
    }

    public enum HitDirection
    {
        Down,
        Up,
        Left,
        Right,
        Middle,

        /// <summary>
        /// None is -1, outside the zero-based range of the real directions, so
        /// default(HitDirection) is Down, not None.
        /// </summary>
        None = -1
    }

    public enum HitStrength
    {
        Light,
        Medium,
        Heavy,
        Knockdown,
        Knockback,
        MidAirKnockdown,
        Shank,
        Stab,
        StabEnd,
        KnockdownEnd,
        Dead,
        DoubleKnockdown,
        KnockdownDead,
        MidAirKnockdownDead,
        ShankDead,
        Block,
        BlockBreak,
        BlockLoop,
        StabDead,

        /// <summary>
        /// Setting None to -1 keeps it apart from Light, which is 0 and so is also the default
        /// value.
        /// </summary>
        None = -1
    }

    public enum HitType
    {
        Normal,
        Deadly,
        Stun,
        Cursed,
        Blocked,
        Unstoppable
    }
}
