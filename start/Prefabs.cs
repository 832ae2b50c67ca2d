// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Reflection;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Clans.Donation;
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
            [typeof(PlayerDonationRequestElement)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(ClanMemberDonationRequestElement)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
        };

        // Dialogs whose asset wires its nested parts: list rows made from their own prefabs, renderers pointing back at
        // their tab, and parts nested deeper than the placeholders reach.
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(ClanDialog)] = ClanTabs,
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
                        if (Field(owner, field) == null)
                        {
                            Placeholders.Fill(owner);
                        }
                        Placeholders.SetField(Field(owner, field), "prefab", Create(holds).gameObject);
                    }
                }
                if (owner is TaltaTix.UI.TAToggle toggle && toggle.targetGraphic == null)
                {
                    // A tab toggle's asset gives it a highlight image of its own.
                    GameObject highlight = new GameObject("highlight");
                    highlight.transform.SetParent(toggle.transform, false);
                    toggle.targetGraphic = highlight.AddComponent<Image>();
                }
            }
            if (Wiring.TryGetValue(type, out Action<Component> wire))
            {
                wire(prefab);
            }
            return prefab;
        }

        private static void ClanTabs(Component dialog)
        {
            ClanMemberTab members = dialog.GetComponentInChildren<ClanMemberTab>(true);
            Placeholders.Fill(Field(members, "displayTypeButton"));
            Placeholders.SetField(members, "itemPrefab", Create(typeof(ClanMemberUIElement)));
            Placeholders.SetField(Field(members, "renderController"), "clanMemberTab", members);
            Placeholders.Fill(Field(members, "renderController"));
            Placeholders.SetField(members, "contentHeight", 100f);
            ScrollView(Field(members, "renderController"));
            CardDonationTab donations = dialog.GetComponentInChildren<CardDonationTab>(true);
            Placeholders.Fill(Field(donations, "playerDonationRequestElement"));
            Placeholders.SetField(donations, "clanMemberDonationRequestElementPrefab", Create(typeof(ClanMemberDonationRequestElement)));
            Placeholders.SetField(Field(donations, "donationRequestRenderController"), "cardDonationTab", donations);
            Placeholders.Fill(Field(donations, "donationRequestRenderController"));
            Placeholders.SetField(donations, "clanMemberElementHeight", 100f);
            ScrollView(Field(donations, "donationRequestRenderController"));
        }

        // A list's scroll view has the height its asset gives it, room for a screenful of rows.
        private static void ScrollView(object renderer)
        {
            ScrollRect view = (ScrollRect)Field(renderer, "scrollRect");
            ((RectTransform)view.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000f);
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
