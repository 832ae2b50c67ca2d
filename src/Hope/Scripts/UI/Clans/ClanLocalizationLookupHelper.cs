/*
 * Turns a clan Role into display text: it maps the role to a localization key and resolves that
 * key through the LocalizationManager Get extension.
 */
namespace TaltaTix.Hope.UI.Clans
{
    using System.Collections.Generic;
    using Hope.Clans;
    using static TaltaTix.Localization.LocalizationManager;

    public static class ClanLocalizationLookupHelper
    {
        /// <summary>
        /// Holds one key per listed role; looking up a Role with no entry here makes the dictionary
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Role, string> ClanRoleLocalizationLookup = new Dictionary<Role, string>
                                                                                      {
                                                                                          { Role.Leader, "clans/common/role/leader" },
                                                                                          { Role.CoLeader, "clans/common/role/co-leader" },
                                                                                          { Role.Elder, "clans/common/role/elder" },
                                                                                          { Role.Member, "clans/common/role/member" }
                                                                                      };

        public static string GetRoleLocalization(Role role)
        {
            // The key is resolved on every call rather than cached here.
            return ClanRoleLocalizationLookup[role].Get();
        }
    }
}
