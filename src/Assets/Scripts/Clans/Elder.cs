/*
 * Answers permission checks for the Elder role by overriding each ClanMember query with a fixed
 * rule. Elder may be raised only to CoLeader, may kick only targets whose role is Member, and may
 * accept join requests. Every other query returns false.
 */
using UnityEngine;

namespace TaltaTix.Hope.Clans
{
    public class Elder : ClanMember
    {
        public Elder()
        {
        }

        /// <summary>
        /// True only for CoLeader; Member, Elder and Leader targets all give false.
        /// </summary>
        public override bool CanPromoteTo(Role target)
        {
            return target == Role.CoLeader;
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
            return target == Role.Member;
        }

        public override bool CanChangeSettings()
        {
            return false;
        }

        public override bool CanAcceptJoinRequest()
        {
            return true;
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
