namespace TaltaTix.Hope.MainGameplay.PlayerStatusEffect
{
    /// <summary>
    /// Each trigger is a single bit, so triggers combine with |; GetHit | Duration is 0b_0101, and
    /// None (0) sets no bit.
    /// </summary>
    public enum StatusEffectExpirationTrigger
    {
        /// <summary>
        /// The effect will not expire by any of trigger type and stay for the random duration or unlimited uses.
        /// </summary>
        None = 0b_0000,

        /// <summary>
        /// The effect will expire by this trigger when the player gets hit.
        /// </summary>
        GetHit = 0b_0001,

        /// <summary>
        /// The effect will expire by this trigger when the player finish any attacks (any attacks).
        /// </summary>
        Attack = 0b_0010,

        /// <summary>
        /// The effect will expire by this trigger when the duration has passed. This will NOT be treated as automatic duration.
        /// The numerical duration won't matter if this trigger is not used.
        /// </summary>
        Duration = 0b_0100,

        /// <summary>
        /// The effect will expire by this trigger when the player use the card and end up with an animation.
        /// </summary>
        CardEnd = 0b_1000
    }
}
