// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Reflection;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Common;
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
            [typeof(ClanCreationDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topbarPrefabPlaceholder", typeof(TopBar)) },
            [typeof(ClanEditDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topbarPrefabPlaceholder", typeof(TopBar)) },
            [typeof(ClanDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topBarPrefabPlaceHolder", typeof(TopBar)) },
            [typeof(ClanBadgePanel)] = new[] { ("badgePlaceholder", typeof(ClanBadge)) },
        };

        // Dialogs whose asset nests deeper than the placeholders reach: every component in them gets its fields filled.
        private static readonly HashSet<Type> Deep = new HashSet<Type> { typeof(ClanDialog) };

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
                        Placeholders.SetField(Field(owner, field), "prefab", Create(holds).gameObject);
                    }
                }
                if (Deep.Contains(type))
                {
                    Placeholders.Fill(owner);
                }
                if (owner is TaltaTix.UI.TAToggle toggle && toggle.targetGraphic == null)
                {
                    // A tab toggle's asset gives it a highlight image of its own.
                    GameObject highlight = new GameObject("highlight");
                    highlight.transform.SetParent(toggle.transform, false);
                    toggle.targetGraphic = highlight.AddComponent<Image>();
                }
            }
            return prefab;
        }

        private static object Field(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    return field.GetValue(owner);
                }
            }
            throw new ArgumentException(owner.GetType().Name + " has no field " + name);
        }
    }
}
