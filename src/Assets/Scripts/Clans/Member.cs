/*
 * Answers permission checks for the plain Member role. It may be raised to Elder or CoLeader, and
 * every action query (promote, demote, kick, settings, join requests, broadcast, tournament
 * registration) returns false whatever the target.
 */
using UnityEngine;

namespace TaltaTix.Hope.Clans
{
    public class Member : ClanMember
    {
        public Member()
        {
        }

        /// <summary>
        /// True for Elder and CoLeader; Member and Leader targets give false.
        /// </summary>
        public override bool CanPromoteTo(Role target)
        {
            return target == Role.Elder || target == Role.CoLeader;
        }
        public override bool CanPromote(Role target)
        {
            return false;
        }

        public override bool CanDemote(Role target)
        {
            return false;
        }

        public override bool CanKick(Role target)
        {
            return false;
        }

        public override bool CanChangeSettings()
        {
            return false;
        }

        public override bool CanAcceptJoinRequest()
        {
            return false;
        }

        public override bool CanBroadcastMessage()
        {
            return false;
        }

        public override bool CanRegisterTournament()
        {
            return false;
        }
    }
}
