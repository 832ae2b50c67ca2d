/*
 * Defines four behaviour levels; their implicit values map Level1 to 0 and Level4 to 3.
 */
namespace TaltaTix.Hope.Battle.AI
{
    public enum BehaviourLevel
    {
        Level1,
        Level2,
        Level3,
        Level4
    }
}
