// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Reflection;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.QuestManagement;
using UnityEngine;
using TaltaTix.Utilities;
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
            [typeof(QuestDialog)] = new[] { ("prefabPlaceholder", typeof(TopBar)), ("npcPanelPlaceholder", typeof(NpcPanel)) },
        };

        // The values a component's asset gives its serialized fields, and the components its object carries besides.
        private static readonly Dictionary<Type, (string Field, object Value)[]> Values = new Dictionary<Type, (string, object)[]>
        {
            [typeof(QuestProgressBarController)] = new[] { ("progressTextFormat", (object)"{0}/{1}") },
        };

        private static readonly Dictionary<Type, Type> Carries = new Dictionary<Type, Type>
        {
            [typeof(QuestLootBoxInfoButton)] = typeof(Image),
            [typeof(TaltaTix.Hope.UI.QuestMainButton)] = typeof(Image),
            [typeof(QuestRerollButton)] = typeof(Image),
        };

        public static Component Create(Type type)
        {
            Component prefab = Engine.CreatePrefab(type);
            if (Contents.TryGetValue(type, out Type[] contents))
            {
                foreach (Type content in contents)
                {
                    GameObject child = new GameObject(char.ToLowerInvariant(content.Name[0]) + content.Name.Substring(1));
                    child.AddComponent<RectTransform>();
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
                if (Values.TryGetValue(owner.GetType(), out (string Field, object Value)[] values))
                {
                    foreach ((string field, object value) in values)
                    {
                        Placeholders.SetField(owner, field, value);
                    }
                }
                if (Carries.TryGetValue(owner.GetType(), out Type carried) && owner.gameObject.GetComponent(carried) == null)
                {
                    owner.gameObject.AddComponent(carried);
                }
            }
            return prefab;
        }
    }
}
