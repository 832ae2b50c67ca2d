using Newtonsoft.Json;

using TaltaTix.Hope.MainGameplay.PlayerStatusEffect;
using TaltaTix.Hope.MainGameplay.Extension;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Hope.MainGameplay.Controller;

namespace TaltaTix.Hope.MainGameplay.Perk
{
}
