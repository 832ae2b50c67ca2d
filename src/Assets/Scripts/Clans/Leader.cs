/*
 * Answers permission checks for the Leader role with fixed rules. Leader can be raised to no role,
 * may promote any target except Member, may demote only Member or Elder, and may kick anyone who
 * is not Leader.
 */
using UnityEngine;

namespace TaltaTix.Hope.Clans
{
    public class Leader : ClanMember
    {
        public Leader()
        {
        }

        public override bool CanPromoteTo(Role target)
        {
            return false;
        }

        public override bool CanPromote(Role target)
        {
            // Example: a Member target gives false, while Elder and CoLeader targets give true.
            return target != Role.Member;
        }

        public override bool CanDemote(Role target)
        {
            return target == Role.Member || target == Role.Elder;
        }

        public override bool CanKick(Role target)
        {
            // Only another Leader target is refused.
            return target != Role.Leader;
        }

        public override bool CanChangeSettings()
        {
            return true;
        }

        public override bool CanAcceptJoinRequest()
        {
            return true;
        }

        public override bool CanBroadcastMessage()
        {
            return true;
        }

        public override bool CanRegisterTournament()
        {
            return true;
        }
    }
}
