// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Reflection;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Hope.UI.MainMenu;
using UnityEngine;
using UnityEngine.Headless;
using UnityEngine.UI;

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

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(LeaderboardDialog)] = new[] { ("topbarPlaceholder", typeof(TopBar)) },
        };

        private static readonly Dictionary<Type, Type> Carries = new Dictionary<Type, Type>
        {
            [typeof(LeaderboardPanel)] = typeof(ScrollRect),
        };

        // Dialogs whose asset links parts to each other or fills a serialized array with entries.
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(LeaderboardDialog)] = LeaderboardParts,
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
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        object placeholder = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
                        Placeholders.SetField(placeholder, "prefab", Engine.CreatePrefab(holds).gameObject);
                    }
                }
                if (Carries.TryGetValue(owner.GetType(), out Type carried) && owner.gameObject.GetComponent(carried) == null)
                {
                    owner.gameObject.AddComponent(carried);
                }
            }
            if (Wiring.TryGetValue(type, out Action<Component> wire))
            {
                wire(prefab);
            }
            return prefab;
        }

        // A serialized reference that the asset points at another part of the same prefab: the blank placeholder goes.
        private static void Link(object owner, string field, Component part)
        {
            FieldInfo info = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (info.GetValue(owner) is Component blank && blank != part)
            {
                UnityEngine.Object.DestroyImmediate(blank.gameObject);
            }
            info.SetValue(owner, part);
        }

        // The list's row renderer draws into the dialog's panel, whose rows are LeaderboardItemUI; one toggle per tab
        // (PvP, Tournament) and per data type (Player, Clan).
        private static void LeaderboardParts(Component dialog)
        {
            LeaderboardPanel panel = dialog.GetComponentInChildren<LeaderboardPanel>(true);
            Link(panel.GetComponentInChildren<LeaderboardRenderController>(true), "leaderboardPanel", panel);
            Link(panel, "itemPrefab", Create(typeof(LeaderboardItemUI)));
            List<LeaderboardBaseToggle> toggles = new List<LeaderboardBaseToggle>();
            foreach (LeaderboardTabType tab in Enum.GetValues(typeof(LeaderboardTabType)))
            {
                toggles.Add(Toggle<TabTypeToggle>(dialog, tab.ToString().ToLowerInvariant() + "Tab", "tabType", tab));
            }
            foreach (LeaderboardDataType data in Enum.GetValues(typeof(LeaderboardDataType)))
            {
                toggles.Add(Toggle<DataTypeToggle>(dialog, data.ToString().ToLowerInvariant() + "Toggle", "dataType", data));
            }
            dialog.GetType().GetField("tabToggles", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, toggles.ToArray());
        }

        private static T Toggle<T>(Component dialog, string name, string field, object value) where T : LeaderboardBaseToggle
        {
            GameObject child = new GameObject(name);
            child.SetActive(false);
            child.transform.SetParent(dialog.transform, false);
            T toggle = child.AddComponent<T>();
            Placeholders.SetField(toggle, "dialog", dialog);
            Placeholders.Fill(toggle);
            Placeholders.SetField(toggle, field, value);
            child.SetActive(true);
            return toggle;
        }
    }
}
