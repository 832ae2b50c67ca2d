// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using TaltaTix.Hope;
using TaltaTix.Hope.Leaderboard;
using System.Linq;
using System.Reflection;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Clans.Donation;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.Clans.Tournament.Overview;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Common.QuickMenu;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Title;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using UnityEngine;
using Object = UnityEngine.Object;
using TaltaTix.Utilities;
using UnityEngine.Headless;
using UnityEngine.UI;

namespace Hope.Start
{
    public static class Prefabs
    {
        private static readonly Dictionary<Type, Type[]> Contents = new Dictionary<Type, Type[]>
        {
            [typeof(TitleDialog)] = new[] { typeof(DebugInfoBottomPanel) },
            [typeof(MainMenuDialog)] = new[]
            {
                typeof(PlayerProfilePanel), typeof(PVPInfoPanel), typeof(SoftCurrencyButton), typeof(HardCurrencyButton),
                typeof(QuestButton), typeof(ShopButton), typeof(LootBoxButton), typeof(DailyRewardsButton), typeof(AchievementButton),
                typeof(RankingButton), typeof(MatchHistoryButton), typeof(SocialButton), typeof(ProfileButton), typeof(NewsButton),
                typeof(SettingsButton),
            },
            [typeof(InventoryDialog)] = new[] { typeof(BackButton) },
            [typeof(PlayerProfileDialog)] = new[] { typeof(BackButton) },
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(InventoryDialogPerksItem)] = new[] { ("equipmentPlaceholder", typeof(EquipmentHolder)) },
            [typeof(LeaderboardDialog)] = new[] { ("topbarPlaceholder", typeof(TopBar)) },
            [typeof(PlayerProfileDialog)] = new[] { ("curvePlaceholder", typeof(TaltaTix.Hope.UI.UICurve)) },
            [typeof(QuestDialog)] = new[] { ("prefabPlaceholder", typeof(TopBar)), ("npcPanelPlaceholder", typeof(NpcPanel)) },
            [typeof(ClanCreationDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topbarPrefabPlaceholder", typeof(TopBar)) },
            [typeof(ClanEditDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topbarPrefabPlaceholder", typeof(TopBar)) },
            [typeof(ClanDialog)] = new[] { ("clanBadgePlaceholder", typeof(ClanBadge)), ("topBarPrefabPlaceHolder", typeof(TopBar)) },
            [typeof(ClanBadgePanel)] = new[] { ("badgePlaceholder", typeof(ClanBadge)) },
            [typeof(PlayerDonationRequestElement)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(ClanMemberDonationRequestElement)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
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
            [typeof(LeaderboardPanel)] = typeof(ScrollRect),
        };

        // Dialogs whose asset wires its nested parts: list rows made from their own prefabs, renderers pointing back at
        // their tab, and parts nested deeper than the placeholders reach.
        private static readonly Dictionary<Type, Action<Component>> Wiring = new Dictionary<Type, Action<Component>>
        {
            [typeof(ClanDialog)] = ClanTabs,
            [typeof(ClanMemberRequestDialog)] = dialog =>
            {
                Refer(dialog, "requestElementRendererController", "dialog");
                Placeholders.SetField(dialog, "clanMemberRequestElementHeight", 100f);
                ScrollView(Field(dialog, "requestElementRendererController"));
            },
            [typeof(LeaderboardDialog)] = LeaderboardParts,
            [typeof(PlayerProfileDialog)] = ProfileParts,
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

        // Dialogs whose prefabs nest shared prefabs (card and equipment holders) deeper than the placeholder depth.
        private static readonly HashSet<Type> Nested = new HashSet<Type>
        {
            typeof(InventoryDialog),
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
            [typeof(QuickMenuPopupConfig)] = asset =>
            {
                Placeholders.SetField(asset, "dialogtailConfigs", Enum.GetValues(typeof(Alignment)).Cast<Alignment>().Select(a =>
                {
                    DialogTailConfig row = new DialogTailConfig();
                    Placeholders.SetField(row, "alignment", a);
                    return row;
                }).ToArray());
                Placeholders.SetField(asset, "buttonConfigs", Enum.GetValues(typeof(ButtonType)).Cast<ButtonType>().Select(t =>
                {
                    ButtonConfig row = new ButtonConfig();
                    Placeholders.SetField(row, "type", t);
                    Placeholders.SetField(row, "isInteractable", t != ButtonType.Disabled);
                    return row;
                }).ToArray());
            },
            [typeof(EquipmentUIConfig)] = asset => Placeholders.SetField(asset, "equipmentUIConfigs", Rarity.Members.Select(r => new EquipmentUIConfig.UIConfig
            {
                EquipmentRarity = r,
            }).ToArray()),
        };

        private static readonly HashSet<ScriptableObject> Filled = new HashSet<ScriptableObject>();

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
            FieldInfo info = null;
            for (Type t = owner.GetType(); info == null; t = t.BaseType)
            {
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            }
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

        // The profile's curve of panels: one pooled row (a HorizontalLayoutGroup) per panel, each panel made from the
        // item's own prefabs; the equipment slots are EquipmentHolder prefabs.
        private static void ProfileParts(Component dialog)
        {
            PlayerProfileCurveItemController controller = dialog.GetComponentInChildren<PlayerProfileCurveItemController>(true);
            Component row = Engine.CreatePrefab(typeof(PoolObject));
            row.gameObject.AddComponent<HorizontalLayoutGroup>();
            Link(controller, "rowPrefab", row);
            Component item = Create(typeof(PlayerProfileCurveItem));
            foreach (FieldInfo field in item.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.Name.StartsWith("prefab", StringComparison.Ordinal))
                {
                    Component panel = Create(field.FieldType);
                    if (panel is PlayerProfileCurveItemCards)
                    {
                        Link(panel, "cardHolderPrefab", Create(typeof(CardHolder)));
                    }
                    Link(item, field.Name, panel);
                }
            }
            Link(controller, "itemPrefab", item);
            Link(controller, "curveController", (Component)dialog.GetType().GetField("curveController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog));
            Placeholders.SetField(controller, "poolName", "profile_curve");
            Placeholders.SetField(controller, "poolOption", new PoolOptions { MaximumSize = 32 });
            Component equipment = dialog.GetComponentInChildren<PlayerProfileEquipment>(true);
            Link(equipment, "equipmentHolderPrefab", Create(typeof(EquipmentHolder)));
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

        private static void ClanTabs(Component dialog)
        {
            ClanMemberTab members = dialog.GetComponentInChildren<ClanMemberTab>(true);
            Placeholders.Fill(Field(members, "displayTypeButton"));
            Component row = Create(typeof(ClanMemberUIElement));
            foreach (QuickMenuButton button in row.GetComponentsInChildren<QuickMenuButton>())
            {
                Placeholders.Fill(button);
            }
            Placeholders.SetField(members, "itemPrefab", row);
            Placeholders.SetField(Field(members, "renderController"), "clanMemberTab", members);
            Placeholders.Fill(Field(members, "renderController"));
            Placeholders.SetField(members, "contentHeight", 100f);
            ScrollView(Field(members, "renderController"));
            CardDonationTab donations = dialog.GetComponentInChildren<CardDonationTab>(true);
            Placeholders.Fill(Field(donations, "playerDonationRequestElement"));
            // The request button sits in the element's request-available panel.
            GameObject request = new GameObject("donationRequestButton");
            request.SetActive(false);
            request.transform.SetParent(((GameObject)Field(Field(donations, "playerDonationRequestElement"), "requestAvailablePanel")).transform, false);
            Placeholders.Fill(request.AddComponent<DonationRequestButton>());
            request.SetActive(true);
            Placeholders.SetField(donations, "clanMemberDonationRequestElementPrefab", Create(typeof(ClanMemberDonationRequestElement)));
            Placeholders.SetField(Field(donations, "donationRequestRenderController"), "cardDonationTab", donations);
            Placeholders.Fill(Field(donations, "donationRequestRenderController"));
            Placeholders.SetField(donations, "clanMemberElementHeight", 100f);
            ScrollView(Field(donations, "donationRequestRenderController"));
            ChatMessagesContainer chat = dialog.GetComponentInChildren<ChatMessagesContainer>(true);
            ((RectTransform)Field(chat, "viewport")).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1000f);
            foreach (string item in new[] { "infoMessagePrefab", "statusMessagePrefab", "requestMessagePrefab" })
            {
                ((RectTransform)((Component)Field(chat, item)).transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60f);
            }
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
