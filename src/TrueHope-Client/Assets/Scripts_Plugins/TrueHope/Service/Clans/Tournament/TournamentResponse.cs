/*
 * Response models for registering and unregistering a clan in a tournament; each carries the clan
 * data found under the clan key.
 */
using Newtonsoft.Json;
using TaltaTix.Backend;
using TaltaTix.Hope.UserAuthentication;

namespace TaltaTix.Hope.Clans.Tournament
{
    public class RegisterTournamentData : ResponseData
    {
        [JsonProperty("clan")] public ClanData ClanData { get; private set; }
    }

    public class UnregisterTournamentData : ResponseData
    {
        [JsonProperty("clan")] public ClanData ClanData { get; private set; }
    }
}
