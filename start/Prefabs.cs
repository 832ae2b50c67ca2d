// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.Clans.Tournament.Overview;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.Headless;

namespace Hope.Start
{
    public static class Prefabs
    {
        private static readonly Dictionary<Type, Type[]> Contents = new Dictionary<Type, Type[]>
        {
            [typeof(MainMenuDialog)] = new[]
            {
                typeof(PlayerProfilePanel), typeof(PVPInfoPanel), typeof(SoftCurrencyButton), typeof(HardCurrencyButton),
                typeof(QuestButton), typeof(ShopButton), typeof(LootBoxButton), typeof(DailyRewardsButton), typeof(AchievementButton),
                typeof(RankingButton), typeof(MatchHistoryButton), typeof(SocialButton), typeof(ProfileButton), typeof(NewsButton),
                typeof(SettingsButton),
            },
            [typeof(TournamentDialog)] = new[] { typeof(BackButton) },
            [typeof(TournamentInfoDialog)] = new[] { typeof(BackButton) },
            [typeof(TournamentReceivedRewardDialog)] = new[] { typeof(BackButton) },
        };

        // Dialogs whose asset fills a serialized array with entries (tabs with their toggles and content prefabs).
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(TournamentDialog)] = TournamentTabs,
            [typeof(TournamentSummary)] = summary => Tabs(summary, "contentData", "SubTab", "tabName", new (object, Type)[]
            {
                (TournamentSummary.SummaryTab.Results, typeof(SummaryResult)), (TournamentSummary.SummaryTab.Rewards, typeof(SummaryReward)),
                (TournamentSummary.SummaryTab.MVP, typeof(SummaryMVP)),
            }),
            [typeof(TournamentLeaderboard)] = leaderboard => Refer(leaderboard, "renderController", "dialog"),
            [typeof(TournamentFinalResultDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(TournamentContributionDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(TournamentClanFullRecordDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(SummaryResult)] = summary => Refer(summary, "renderController", "dialog"),
            [typeof(SummaryReward)] = summary => Refer(summary, "renderController", "dialog"),
            [typeof(SummaryMVP)] = summary => Refer(summary, "renderController", "dialog"),
        };

        // Fields holding a prefab asset of its own (made with its full contents, not as a shallow placeholder).
        private static readonly Dictionary<Type, string[]> OwnPrefabs = new Dictionary<Type, string[]>
        {
            [typeof(TournamentOverview)] = new[] { "registrationContentPrefab", "resultContentPrefab", "startedContentPrefab" },
            [typeof(TournamentRewardDrawer)] = new[] { "rewardItemPrefab" },
            [typeof(TournamentLeaderboard)] = new[] { "rowPrefab" },
            [typeof(TournamentRewards)] = new[] { "rewardRowPrefab" },
            [typeof(TournamentRules)] = new[] { "topicObjectPrefab" },
            [typeof(SummaryResult)] = new[] { "resultRowPrefab" },
            [typeof(SummaryReward)] = new[] { "rowPrefab" },
            [typeof(TournamentFinalResultDialog)] = new[] { "contentPrefab" },
            [typeof(TournamentContributionDialog)] = new[] { "contentPrefab" },
            [typeof(TournamentClanFullRecordDialog)] = new[] { "resultRowPrefab" },
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(DetailRewardRow)] = new[] { ("battleWinStatePlaceholder", typeof(BattleWinStateHolder)) },
            [typeof(TournamentClanLeaderboardRowItem)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentClanResultRowItem)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentClanFullRecordDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(TournamentOverviewResult)] = new[] { ("resultRowPlaceHolder", typeof(TournamentClanResultRowItem)) },
            [typeof(TournamentOverviewStarted)] = new[] { ("npcPlaceholder", typeof(NpcPanel)) },
            [typeof(TournamentOverviewStartedBattle)] = new[] { ("playerClanBadgePlaceholder", typeof(ClanBadge)), ("opponentClanBadgePlaceholder", typeof(ClanBadge)) },
            [typeof(SummaryMVP)] = new[] { ("rowEndedPlaceholder", typeof(SummaryMVPEndedRow)) },
            [typeof(SummaryReward)] = new[] { ("rowEndedPlaceholder", typeof(SummaryRewardEndedRow)) },
            [typeof(TournamentEndedMvpResult)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("clanMemberFramePlaceholder", typeof(ClanMemberFrame)) },
            [typeof(TournamentRoundEndedResult)] = new[]
            {
                ("battleResultHolder", typeof(BattleWinStateHolder)), ("mvpPanelHolder", typeof(SummaryMVPEndedRow)),
                ("playerClanBadgeHolder", typeof(ClanBadge)), ("opponentClanBadgeHolder", typeof(ClanBadge)),
            },
        };

        public static Component Create(Type type)
        {
            Component prefab = Engine.CreatePrefab(type);
            if (Contents.TryGetValue(type, out Type[] contents))
            {
                foreach (Type content in contents)
                {
                    GameObject child = new GameObject(char.ToLowerInvariant(content.Name[0]) + content.Name.Substring(1));
                    child.SetActive(false);
                    child.transform.SetParent(prefab.transform, false);
                    Placeholders.Fill(child.AddComponent(content));
                    child.SetActive(true);
                }
            }
            foreach (Component owner in prefab.GetComponentsInChildren<Component>())
            {
                if (owner == null)
                {
                    continue;
                }
                foreach (string name in OwnPrefabs.TryGetValue(owner.GetType(), out string[] names) ? names : new string[0])
                {
                    FieldInfo field = owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                    UnityEngine.Object.DestroyImmediate(((Component)field.GetValue(owner)).gameObject);
                    field.SetValue(owner, Create(field.FieldType));
                }
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        object placeholder = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
                        Placeholders.SetField(placeholder, "prefab", Create(holds).gameObject);
                    }
                }
            }
            if (Wiring.TryGetValue(type, out Action<Component> wire))
            {
                wire(prefab);
            }
            return prefab;
        }

        // The component that a part of it (in the field holder) refers back to.
        private static void Refer(Component owner, string holder, string field)
        {
            object part = owner.GetType().GetField(holder, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
            FieldInfo reference = part.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
            if (reference.GetValue(part) is Component blank && blank != null)
            {
                UnityEngine.Object.DestroyImmediate(blank.gameObject);
            }
            reference.SetValue(part, owner);
        }

        // The dialog's tabs, and the banner's RemoteSprite drawing into the dialog's background image.
        private static void TournamentTabs(Component dialog)
        {
            Tabs(dialog, "tabData", "Tab", "tabType", new (object, Type)[]
            {
                (TournamentTabType.Overview, typeof(TournamentOverview)), (TournamentTabType.Rewards, typeof(TournamentRewards)),
                (TournamentTabType.Rules, typeof(TournamentRules)), (TournamentTabType.Summary, typeof(TournamentSummary)),
                (TournamentTabType.Leaderboard, typeof(TournamentLeaderboard)),
            });
            object banner = dialog.GetType().GetField("backgroundRemoteSprite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            Placeholders.SetField(banner, "target", dialog.GetType().GetField("backgroundImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
        }

        // A serialized array of tab entries (tab, toggle, content prefab, in that field order): per tab a toggle child
        // named after it that knows its tab (in its field toggleTab), and the prefab of the tab's content.
        private static void Tabs(Component owner, string array, string suffix, string toggleTab, (object Tab, Type Content)[] tabs)
        {
            FieldInfo field = owner.GetType().GetField(array, BindingFlags.Instance | BindingFlags.NonPublic);
            Type entry = field.FieldType.GetElementType();
            FieldInfo[] parts = entry.GetFields();
            Array entries = Array.CreateInstance(entry, tabs.Length);
            for (int i = 0; i < tabs.Length; i++)
            {
                string name = tabs[i].Tab.ToString();
                GameObject child = new GameObject(char.ToLowerInvariant(name[0]) + name.Substring(1) + suffix);
                child.SetActive(false);
                child.transform.SetParent(owner.transform, false);
                Component toggle = child.AddComponent(parts[1].FieldType);
                Placeholders.Fill(toggle);
                Placeholders.SetField(toggle, toggleTab, tabs[i].Tab);
                child.SetActive(true);
                object tab = Activator.CreateInstance(entry, true);
                parts[0].SetValue(tab, tabs[i].Tab);
                parts[1].SetValue(tab, toggle);
                parts[2].SetValue(tab, Create(tabs[i].Content));
                entries.SetValue(tab, i);
            }
            field.SetValue(owner, entries);
        }
    }
}
