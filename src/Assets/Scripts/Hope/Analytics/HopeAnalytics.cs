/*
 * Sets up the analytics services and passes game events on to them. Initialize must run first: it
 * registers the Hope DeltaDNA addition, starts AnalyticsManager with the region's
 * AnalyticsSettings config, and creates the cache and one module per game area, of which only Shop
 * is given the cache. LoggedIn and LogLevelUp read that cache, so they depend on Initialize, and
 * each runs its work through SafeInvoke.Invoke. The cache keeps the last logged player level, so a
 * LevelUp event is sent only when the level rises. Quitting and destroying reach the General
 * module only once it exists.
 */
using System.Collections.Generic;
using TaltaTix.Analytics;
using TaltaTix.Hope.Analytics.Modules;
using TaltaTix.Hope.Configs;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.Analytics
{
    /// <summary>
    /// The game's analytics: sets up the analytics services (DeltaDNA with the Hope additions) with the region's
    /// analytics settings and holds one module per game area that turns what happens there into analytics events.
    /// </summary>
    public class HopeAnalytics : MonoSingleton<HopeAnalytics>
    {
        private const string analyticsSettingsName = "AnalyticsSettings";

        private HopeAnalyticsCache cache;

        public HopeAnalyticsGeneral General { get; private set; }
        public HopeAnalyticsBattle Battle { get; private set; }
        public HopeAnalyticsShop Shop { get; private set; }
        public HopeAnalyticsInventory Inventory { get; private set; }
        public HopeAnalyticsLootBox LootBox { get; private set; }
        public HopeAnalyticsQuest Quest { get; private set; }
        public HopeAnalyticsClan Clan { get; private set; }
        public HopeAnalyticsTutorial Tutorial { get; private set; }
        public HopeAnalyticsTournament Tournament { get; private set; }

        public void Initialize(string region)
        {
            Singleton<AnalyticsManager>.Instance.RegisterCustomAnalytics(new HopeDeltaDNA());
            Singleton<AnalyticsManager>.Instance.Initialize(ConfigsHelper.GetEnvironmentConfig<AnalyticsSettings>(region, analyticsSettingsName));

            cache = new HopeAnalyticsCache();
            General = new HopeAnalyticsGeneral();
            Battle = new HopeAnalyticsBattle();
            Shop = new HopeAnalyticsShop(cache);
            Inventory = new HopeAnalyticsInventory();
            LootBox = new HopeAnalyticsLootBox();
            Quest = new HopeAnalyticsQuest();
            Clan = new HopeAnalyticsClan();
            Tutorial = new HopeAnalyticsTutorial();
            Tournament = new HopeAnalyticsTournament();
        }

        public void LoggedIn(string playerId, bool isNewPlayer)
        {
            SafeInvoke.Invoke(() =>
            {
                Singleton<AnalyticsManager>.Instance.SetUserAttribute(new AnalyticsUserAttribute(playerId));

                // When the cache isn't valid it is started anew here, before the modules or
                // LogLevelUp use it.
                if (!cache.IsCacheValid())
                {
                    cache.NewCache();
                }

                if (isNewPlayer)
                {
                    // For a new player, NewPlayer is logged before LogIn.
                    Singleton<AnalyticsManager>.Instance.LogEvent(HopeAnalyticsEvents.NewPlayer, null);
                }

                Singleton<AnalyticsManager>.Instance.LogEvent(HopeAnalyticsEvents.LogIn, null);

                // Shop gets its login call only when a current player exists.
                if (CurrentPlayer.Exists)
                {
                    Shop.OnPlayerLoggedIn();
                }
            });
        }

        public void LogLevelUp(string levelUpName)
        {
            SafeInvoke.Invoke(() =>
            {
                int previousLevel = cache.Data.Level;
                int level = CurrentPlayer.Profile.Level;
                // Only a rise in level is logged. With a cached 4 and a current 6, LevelUp is sent
                // with previous level 4 and level 6, and 6 is stored. A second call at 6 logs
                // nothing.
                if (level <= previousLevel)
                {
                    return;
                }

                // The level is stored before the event is sent. The next call compares against
                // this level.
                cache.Data.Level = level;
                cache.Save();

                Singleton<AnalyticsManager>.Instance.LogEvent(HopeAnalyticsEvents.LevelUp, new Dictionary<string, object>
                {
                    { HopeAnalyticsParams.LevelUpName, levelUpName },
                    { HopeAnalyticsParams.UserLevel, level },
                    { HopeAnalyticsParams.PrevUserLevel, previousLevel }
                });
            });
        }

        public string GetGraphicQuality()
        {
            return Singleton<QualitySettingsManager>.Instance.Settings.ToString();
        }

        private void OnApplicationQuit()
        {
            // The null check covers quitting before Initialize has created the modules.
            if (General != null)
            {
                General.LogCloseGame();
            }
        }

        public override void OnDestroy()
        {
            // The null check covers destroying before Initialize has created the modules.
            if (General != null)
            {
                General.CleanUp();
            }
            base.OnDestroy();
        }
    }
}
