/*
 * Binds the generic authentication base to this game's PlayerData and GameData without adding
 * members.
 */
using TaltaTix.Hope.MainGameplay;
using TaltaTix.Localization;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UserAuthentication
{
    public class HopeAuthentication : GameAuthentication<PlayerData, GameData>
    {

    }
}
