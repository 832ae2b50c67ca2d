/*
 * Defines quest enums: icons, levels, where quests apply, objective kinds, and regular versus
 * event quests. Each enum uses implicit zero-based values, so reordering its members changes their
 * numbers.
 */
namespace TaltaTix.Hope.UserAuthentication
{
    public enum QuestIcon
    {
        Battle,
        Card,
        Equipment,
        Generic,
        Tutorial,
        Clan,
    }

    public enum QuestLevel
    {
        Normal,
        Good,
        Amazing,
        Majestic,
        Tutorial
    }

    public enum QuestLocation
    {
        Battle,
        Clan,
        Inventory,
        Tournament
    }

    public enum QuestObjectiveType
    {
        Card,
        Equipment
    }

    public enum QuestType
    {
        Regular,
        Event
    }
}
