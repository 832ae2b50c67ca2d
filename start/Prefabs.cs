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
        };

        // Dialogs whose asset fills a serialized array with entries (tabs with their toggles and content prefabs).
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(TournamentDialog)] = TournamentTabs,
            [typeof(TournamentLeaderboard)] = leaderboard => Refer(leaderboard, "renderController", "dialog"),
            [typeof(TournamentFinalResultDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(TournamentContributionDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
            [typeof(TournamentClanFullRecordDialog)] = dialog => Refer(dialog, "renderController", "dialog"),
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
            UnityEngine.Object.DestroyImmediate(((Component)reference.GetValue(part)).gameObject);
            reference.SetValue(part, owner);
        }

        // One tab per content class, in tab order: its toggle a child of the dialog, its content that class's prefab;
        // the banner's RemoteSprite draws into the dialog's background image.
        private static void TournamentTabs(Component dialog)
        {
            FieldInfo field = dialog.GetType().GetField("tabData", BindingFlags.Instance | BindingFlags.NonPublic);
            Type entry = field.FieldType.GetElementType();
            BaseTournamentContent[] contents = typeof(BaseTournamentContent).Assembly.GetTypes()
                .Where(t => typeof(BaseTournamentContent).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (BaseTournamentContent)Create(t)).OrderBy(c => c.GetTabType()).ToArray();
            Array tabs = Array.CreateInstance(entry, contents.Length);
            for (int i = 0; i < contents.Length; i++)
            {
                TournamentTabType tabType = contents[i].GetTabType();
                GameObject child = new GameObject(char.ToLowerInvariant(tabType.ToString()[0]) + tabType.ToString().Substring(1) + "Tab");
                child.SetActive(false);
                child.transform.SetParent(dialog.transform, false);
                TournamentTab toggle = child.AddComponent<TournamentTab>();
                Placeholders.Fill(toggle);
                Placeholders.SetField(toggle, "tabType", tabType);
                child.SetActive(true);
                object tab = Activator.CreateInstance(entry, true);
                Placeholders.SetField(tab, "TabType", tabType);
                Placeholders.SetField(tab, "tabToggle", toggle);
                Placeholders.SetField(tab, "contentPrefab", contents[i]);
                tabs.SetValue(tab, i);
            }
            field.SetValue(dialog, tabs);
            object banner = dialog.GetType().GetField("backgroundRemoteSprite", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            Placeholders.SetField(banner, "target", dialog.GetType().GetField("backgroundImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
        }
    }
}
