// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.MatchHistory;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Social;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using UnityEngine;
using Object = UnityEngine.Object;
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
            [typeof(PlayerProfileDialog)] = new[] { typeof(BackButton) },
            [typeof(NewSettingDialog)] = new[] { typeof(LoginWithFacebookButton) },
            [typeof(LoginWithFacebookDialog)] = new[] { typeof(BackButton) },
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(LeaderboardDialog)] = new[] { ("topbarPlaceholder", typeof(TopBar)) },
            [typeof(PlayerProfileDialog)] = new[] { ("curvePlaceholder", typeof(TaltaTix.Hope.UI.UICurve)) },
            [typeof(PVPRankInfoDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(PVPRankCardRewardItem)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(PVPRankEquipmentRewardItem)] = new[] { ("prefabPlaceholder", typeof(EquipmentHolder)) },
            [typeof(MatchHistoryPlayerInfo)] = new[] { ("clanBadgePlaceholder", typeof(TaltaTix.Hope.UI.Clans.ClanBadge)) },
            [typeof(MatchHistoryOpponentInfo)] = new[] { ("clanBadgePlaceholder", typeof(TaltaTix.Hope.UI.Clans.ClanBadge)) },
        };

        // Serialized fields that the asset points at prefabs of their own (rows, items, panels it instantiates).
        private static readonly Dictionary<Type, string[]> Made = new Dictionary<Type, string[]>
        {
            [typeof(PlayerProfileCurveItem)] = new[] { "prefabClanAndRating", "prefabPlayerData", "prefabCardsTitle", "prefabCards", "prefabStatsTitle", "prefabStatsLine" },
            [typeof(PlayerProfileCurveItemCards)] = new[] { "cardHolderPrefab" },
            [typeof(PlayerProfileEquipment)] = new[] { "equipmentHolderPrefab" },
            [typeof(PVPRankInfoDialog)] = new[] { "infoPanelPrefab" },
            [typeof(PVPRankIconPanel)] = new[] { "pvpRankInfoItemPrefab" },
            [typeof(PVPRankCardRewardContainer)] = new[] { "rewardItemPrefab" },
            [typeof(PVPRankEquipmentRewardContainer)] = new[] { "rewardItemPrefab" },
            [typeof(MatchHistoryDialog)] = new[] { "historyItemPrefab" },
            [typeof(MatchHistoryDetailPopup)] = new[] { "cardHolderPrefab" },
        };

        // The values a component's asset gives its serialized fields, and the components its object carries besides.
        private static readonly Dictionary<Type, (string Field, object Value)[]> Values = new Dictionary<Type, (string, object)[]>
        {
            [typeof(PVPRankIconPanel)] = new[]
            {
                ("moveToNearestMaxDelta", (object)40f), ("moveToTargetMaxDelta", 40f), ("minDistance", 1f), ("nextRankDuration", 0.5f),
            },
        };

        private static readonly Dictionary<Type, Type> Carries = new Dictionary<Type, Type>
        {
            [typeof(LeaderboardPanel)] = typeof(ScrollRect),
        };

        // Dialogs whose prefabs nest shared prefabs (card and equipment holders) deeper than the placeholder depth.
        private static readonly HashSet<Type> Nested = new HashSet<Type>
        {
            typeof(MatchHistoryDialog),
        };

        // The rows the UI config assets hold, one per rarity.
        private static readonly Dictionary<Type, Action<ScriptableObject>> Assets = new Dictionary<Type, Action<ScriptableObject>>
        {
            [typeof(CardUIConfig)] = asset =>
            {
                Placeholders.SetField(asset, "cardUIConfigs", Rarity.Members.Select(r => new CardUIConfig.UIConfig
                {
                    CardRarity = r,
                    AuraConfig = ScriptableObject.CreateInstance<CardUIAuraConfig>(),
                }).ToArray());
                Placeholders.SetField(asset, "cardTypeIcons", WeaponType.Members.Select(w => new CardUIConfig.CardTypeIcon { WeaponType = w }).ToArray());
            },
            [typeof(EquipmentUIConfig)] = asset => Placeholders.SetField(asset, "equipmentUIConfigs", Rarity.Members.Select(r => new EquipmentUIConfig.UIConfig
            {
                EquipmentRarity = r,
            }).ToArray()),
        };

        private static readonly HashSet<ScriptableObject> Filled = new HashSet<ScriptableObject>();

        // Dialogs whose asset links parts to each other or fills a serialized array with entries.
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(LeaderboardDialog)] = LeaderboardParts,
            [typeof(SocialFriendsListDialog)] = LeaderboardPanelParts,
            [typeof(PlayerProfileDialog)] = ProfileParts,
            [typeof(LoginWithFacebookDialog)] = dialog => Placeholders.SetField(dialog.GetComponentInChildren<SocialConnectButton>(true), "autoLinkAccount", true),
            [typeof(MatchHistoryDialog)] = dialog => Link(dialog.GetComponentInChildren<MatchHistoryRenderController>(true), "replayDialog", dialog),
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
                    continue; // a blank part that a link below has replaced
                }
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        object placeholder = Field(owner, field).GetValue(owner);
                        if (placeholder == null)
                        {
                            Placeholders.Fill(owner, 2); // deeper in the asset than the placeholder depth reaches
                            placeholder = Field(owner, field).GetValue(owner);
                        }
                        Placeholders.SetField(placeholder, "prefab", Create(holds).gameObject);
                    }
                }
                if (Made.TryGetValue(owner.GetType(), out string[] made))
                {
                    foreach (string field in made)
                    {
                        Link(owner, field, Create(Field(owner, field).FieldType));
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
            if (Wiring.TryGetValue(type, out Action<Component> wire))
            {
                wire(prefab);
            }
            foreach (Component component in prefab.GetComponentsInChildren<Component>())
            {
                Complete(component, false);
                if (Nested.Contains(type))
                {
                    Placeholders.Fill(component, 2);
                }
            }
            foreach (Component component in prefab.GetComponentsInChildren<Component>())
            {
                Complete(component, true);
            }
            return prefab;
        }

        // Past the placeholder depth a child's reference to the component that holds it stays null: in the asset it
        // is that ancestor (a card holder's progress bar names its card holder). Config assets get their per-rarity rows.
        private static void Complete(Component component, bool assets)
        {
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    Object value = field.GetValue(component) as Object;
                    if (assets && value is ScriptableObject asset && Assets.TryGetValue(asset.GetType(), out Action<ScriptableObject> fill) && Filled.Add(asset))
                    {
                        fill(asset);
                    }
                    for (Transform parent = component.transform.parent; !assets && value == null && typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) && parent != null; parent = parent.parent)
                    {
                        value = parent.gameObject.GetComponent(field.FieldType);
                        if (value != null)
                        {
                            field.SetValue(component, value);
                        }
                    }
                }
            }
        }

        // A serialized reference that the asset points at another part of the same prefab: the blank placeholder goes.
        private static void Link(object owner, string field, Component part)
        {
            FieldInfo info = Field(owner, field);
            if (info.GetValue(owner) is Component blank && blank != part)
            {
                UnityEngine.Object.DestroyImmediate(blank.gameObject);
            }
            info.SetValue(owner, part);
        }

        private static FieldInfo Field(object owner, string field)
        {
            FieldInfo info = null;
            for (Type t = owner.GetType(); info == null; t = t.BaseType)
            {
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            }
            return info;
        }

        // The list's row renderer draws into the dialog's panel, whose rows are LeaderboardItemUI; one toggle per tab
        // (PvP, Tournament) and per data type (Player, Clan).
        private static void LeaderboardParts(Component dialog)
        {
            LeaderboardPanelParts(dialog);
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

        // The profile's curve of panels: one pooled row (a HorizontalLayoutGroup) per panel, each panel made from the
        // item's own prefabs.
        private static void ProfileParts(Component dialog)
        {
            PlayerProfileCurveItemController controller = dialog.GetComponentInChildren<PlayerProfileCurveItemController>(true);
            Component row = Engine.CreatePrefab(typeof(PoolObject));
            row.gameObject.AddComponent<HorizontalLayoutGroup>();
            Link(controller, "rowPrefab", row);
            Component item = Create(typeof(PlayerProfileCurveItem));
            Link(controller, "itemPrefab", item);
            Link(controller, "curveController", (Component)dialog.GetType().GetField("curveController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
            Placeholders.SetField(controller, "poolName", "profile_curve");
            Placeholders.SetField(controller, "poolOption", new PoolOptions { MaximumSize = 32 });
        }

        private static void LeaderboardPanelParts(Component dialog)
        {
            LeaderboardPanel panel = dialog.GetComponentInChildren<LeaderboardPanel>(true);
            Link(panel.GetComponentInChildren<LeaderboardRenderController>(true), "leaderboardPanel", panel);
            Link(panel, "itemPrefab", Create(typeof(LeaderboardItemUI)));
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
