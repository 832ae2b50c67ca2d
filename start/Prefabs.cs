// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaltaTix.Hope.Leaderboard;
using TaltaTix.Hope.LootBox;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UI.Shop;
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
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(LeaderboardDialog)] = new[] { ("topbarPlaceholder", typeof(TopBar)) },
            [typeof(PlayerProfileDialog)] = new[] { ("curvePlaceholder", typeof(TaltaTix.Hope.UI.UICurve)) },
            [typeof(PVPRankInfoDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(PVPRankCardRewardItem)] = new[] { ("prefabPlaceholder", typeof(CardHolder)) },
            [typeof(PVPRankEquipmentRewardItem)] = new[] { ("prefabPlaceholder", typeof(EquipmentHolder)) },
            [typeof(LootBoxDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(RewardItem)] = new[] { ("cardPrefabHolder", typeof(CardHolder)), ("equipmentPrefabHolder", typeof(EquipmentHolder)) },
            [typeof(ShopEquipmentItemUI)] = new[] { ("equipmentPrefabHolder", typeof(EquipmentHolder)) },
            [typeof(ShopReceivedEquipmentPopup)] = new[] { ("equipmentHolderPlaceholder", typeof(EquipmentHolder)) },
            [typeof(ShopDialog)] = new[]
            {
                ("topBarPlaceHolder", typeof(TopBar)), ("curvePlaceholder", typeof(TaltaTix.Hope.UI.UICurve)), ("npcPanelPlaceholder", typeof(NpcPanel)),
            },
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
            [typeof(LootBoxRewardDialog)] = new[] { "rewardItemPrefab" },
            [typeof(ShopPromotionRewardPopup)] = new[] { "rewardItemPrefab" },
            [typeof(ShopCardPopup)] = new[] { "cardHolderPrefab" },
            [typeof(WeaponShopPanel)] = new[] { "shopEquipmentItemPrefab", "receivedEquipmentPopupPrefab" },
        };

        private static readonly Dictionary<Type, Type> Carries = new Dictionary<Type, Type>
        {
            [typeof(LeaderboardPanel)] = typeof(ScrollRect),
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
            [typeof(PlayerProfileDialog)] = ProfileParts,
            [typeof(ShopDialog)] = ShopParts,
            [typeof(BankShopPanel)] = BankParts,
        };

        // What a component's asset holds beyond its blank fields, made in code.
        private static readonly Dictionary<Type, Action<Component>> Built = new Dictionary<Type, Action<Component>>
        {
            [typeof(LootBoxItem)] = LootBoxModel,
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
                if (Built.TryGetValue(owner.GetType(), out Action<Component> build))
                {
                    build(owner);
                }
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        object placeholder = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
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
            Placeholders.SetField(controller, "poolOption", new PoolOptions { MaximumSize = 32, ForceReturn = false });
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

        // The shop's tabs: per panel type a toggle in the tab group and the panel's own prefab.
        private static void ShopParts(Component dialog)
        {
            ToggleGroup group = (ToggleGroup)Field(dialog, "tabPanel").GetValue(dialog);
            Type entry = Field(dialog, "panelsData").FieldType.GetElementType();
            (ShopPanelType Type, Type Panel)[] tabs =
            {
                (ShopPanelType.Promotion, typeof(PromotionShopPanel)), (ShopPanelType.Skill, typeof(SkillShopPanel)),
                (ShopPanelType.Weapon, typeof(WeaponShopPanel)), (ShopPanelType.Bank, typeof(BankShopPanel)),
                (ShopPanelType.Emotes, typeof(EmoteShopPanel)), (ShopPanelType.Character, typeof(CharacterShopPanel)),
            };
            Array panels = Array.CreateInstance(entry, tabs.Length);
            for (int i = 0; i < tabs.Length; i++)
            {
                GameObject child = new GameObject(tabs[i].Type.ToString().ToLowerInvariant() + "Tab");
                child.SetActive(false);
                child.transform.SetParent(group.transform, false);
                ShopTabToggle toggle = child.AddComponent<ShopTabToggle>();
                Placeholders.Fill(toggle);
                Placeholders.SetField(toggle, "type", tabs[i].Type);
                toggle.group = group;
                child.SetActive(true);
                object panel = Activator.CreateInstance(entry, true);
                entry.GetField("type").SetValue(panel, tabs[i].Type);
                entry.GetField("toggle").SetValue(panel, toggle);
                entry.GetField("panelPrefab").SetValue(panel, Create(tabs[i].Panel));
                panels.SetValue(panel, i);
            }
            Field(dialog, "panelsData").SetValue(dialog, panels);
        }

        // The bank's two lists of currency items on the panel's curve, each under its header row.
        private static void BankParts(Component panel)
        {
            Component curve = Curve(panel);
            ((GameObject)Field(panel, "softCurrencyHeaderRow").GetValue(panel)).AddComponent<HorizontalLayoutGroup>();
            ((GameObject)Field(panel, "hardCurrencyHeaderRow").GetValue(panel)).AddComponent<HorizontalLayoutGroup>();
            CurveItems(panel, "bankSoftCurrencyShopCurveItemController", typeof(ShopSoftCurrencyItem), "bank_soft", curve);
            CurveItems(panel, "bankHardCurrencyShopCurveItemController", typeof(ShopHardCurrencyItem), "bank_hard", curve);
        }

        // A panel whose rows bend along the shop's curve carries the curve's layout controller.
        private static Component Curve(Component panel)
        {
            Component curve = panel.gameObject.AddComponent<CurveHorizontalLayoutController>();
            Placeholders.Fill(curve);
            return curve;
        }

        // A curve list: pooled rows (horizontal layout groups) of items made from the item's own prefab.
        private static void CurveItems(Component panel, string field, Type item, string pool, Component curve)
        {
            Component controller = (Component)Field(panel, field).GetValue(panel);
            Component row = Engine.CreatePrefab(typeof(PoolObject));
            row.gameObject.AddComponent<HorizontalLayoutGroup>();
            Link(controller, "rowPrefab", row);
            Component prefab = Create(item);
            PoolObject pooled = prefab.gameObject.AddComponent<PoolObject>();
            Placeholders.Fill(pooled);
            Link(controller, "itemPrefab", pooled);
            Link(controller, "curveController", curve);
            Placeholders.SetField(controller, "itemPerRow", 3);
            Placeholders.SetField(controller, "poolName", pool);
            Placeholders.SetField(controller, "poolOption", new PoolOptions { MaximumSize = 32, ForceReturn = false });
        }

        // The loot box model: a mesh for the box, and for each symbol a mesh and its glow, all with their materials.
        private static void LootBoxModel(Component item)
        {
            FieldInfo symbols = typeof(LootBoxItem).GetField("LootBoxSymbols", BindingFlags.Instance | BindingFlags.NonPublic);
            Type entry = symbols.FieldType.GetGenericArguments()[0];
            IList list = (IList)symbols.GetValue(item);
            foreach (object symbol in Enum.GetValues(typeof(GameDataLootbox.LootBoxSymbol)))
            {
                object value = Activator.CreateInstance(entry);
                entry.GetField("Symbol").SetValue(value, symbol);
                entry.GetField("SymbolTransform").SetValue(value, Mesh(item.transform, symbol + "Symbol"));
                entry.GetField("FXSymbolTransform").SetValue(value, Mesh(item.transform, symbol + "FXSymbol"));
                list.Add(value);
            }
            Transform box = (Transform)typeof(LootBoxItem).GetField("LootBoxTransform", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            Mesh(box);
            Animator animator = (Animator)typeof(LootBoxItem).GetField("animator", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            LootBoxAnimationEvent receiver = (LootBoxAnimationEvent)typeof(LootBoxItem).GetField("animationEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
            animator.gameObject.AddComponent<ClipEndEvent>().Init(animator, "LootBox_OpenB", receiver, nameof(LootBoxAnimationEvent.OnAnimationFinished));
        }

        private static Transform Mesh(Transform parent, string name)
        {
            GameObject mesh = new GameObject(name);
            mesh.transform.SetParent(parent, false);
            mesh.SetActive(false);
            return Mesh(mesh.transform);
        }

        private static Transform Mesh(Transform mesh)
        {
            mesh.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return mesh;
        }
    }

    // An animation clip's event as the clip asset holds it: when the animator's state ends, the named method of the
    // receiver is called, as Unity calls an event's function on the animated object.
    public class ClipEndEvent : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private string state;
        [SerializeField] private MonoBehaviour receiver;
        [SerializeField] private string function;
        private bool fired;

        public void Init(Animator animator, string state, MonoBehaviour receiver, string function)
        {
            this.animator = animator;
            this.state = state;
            this.receiver = receiver;
            this.function = function;
        }

        private void Update()
        {
            AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
            if (!info.IsName(state))
            {
                fired = false;
            }
            else if (!fired && info.normalizedTime >= 1f)
            {
                fired = true;
                ((Action)Delegate.CreateDelegate(typeof(Action), receiver, function))();
            }
        }
    }
}
