/*
 * Pending join request that UI code can act on: Accept and Decline forward to whatever subscribed,
 * and MarkDone closes the request by dropping those subscribers, setting IsDone and raising Reset.
 */
namespace TaltaTix.Hope.Clans
{
    using Newtonsoft.Json;
    using System;

    public class JoinRequestEvent : ChatEvent
    {
        public JoinRequestEvent() { }

        public override Type EventType { get { return Type.JoinRequest; } }

        [JsonProperty("potential_member")]
        public PotentialMember Member { get; private set; }

        public event Action<JoinRequestEvent> Accepted, Declined;
        public event Action Reset;

        public bool IsDone { get; private set; }

        public const string ActionName = "JOIN_REQUEST";

        /// <summary>
        /// Does nothing when nobody has subscribed, which includes any call after MarkDone has
        /// cleared Accepted.
        /// </summary>
        public void Accept()
        {
            if (Accepted == null)
                return;
            Accepted(this);
        }

        public void Decline()
        {
            if (Declined == null)
                return;
            Declined(this);
        }

        /// <summary>
        /// Clears only Accepted and Declined; Reset subscribers stay attached and are raised on
        /// every call, so calling this twice raises Reset twice.
        /// </summary>
        public void MarkDone()
        {
            Accepted = null;
            Declined = null;
            IsDone = true;

            if (Reset == null)
                return;
            Reset();
        }

        /// <summary>
        /// Applicant details from potential_member; the level is kept as a string, as the payload
        /// gives it.
        /// </summary>
        public class PotentialMember
        {
            public PotentialMember() { }

            [JsonProperty("facebook_id")]
            public string FacebookID { get; private set; }

            [JsonProperty("player_id")]
            public string PlayerID { get; private set; }

            [JsonProperty("level")]
            public string PlayerLevel { get; private set; }

            [JsonProperty("player_name")]
            public string PlayerName { get; private set; }
        }
    }
}
