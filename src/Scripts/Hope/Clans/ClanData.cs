/*
 * Defines clan join types, with Any at -1 below Open, and member roles.
 */
namespace TaltaTix.Hope.Clans
{
    public enum ClanType
    {
        Any = -1,
        Open = 0,
        Request = 1,
        Closed = 2
    }

    public enum Role
    {
        Leader,
        CoLeader,
        Elder,
        Member
    }
}
