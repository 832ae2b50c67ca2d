using TaltaTix.Hope.GameServices;
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Hope.StoreManagement;
using TaltaTix.Localization;
using TaltaTix.Metrics;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class HopeAuthentication : GameAuthentication<PlayerData, GameData>
    {

    }
}
