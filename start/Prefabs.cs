// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaltaTix.Hope.UI;
using TaltaTix.Hope.UI.CardManagement;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Equipment;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.UI.CardManagement;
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
            [typeof(MainMenuDialog)] = new[]
            {
                typeof(PlayerProfilePanel), typeof(PVPInfoPanel), typeof(SoftCurrencyButton), typeof(HardCurrencyButton),
                typeof(QuestButton), typeof(ShopButton), typeof(LootBoxButton), typeof(DailyRewardsButton), typeof(AchievementButton),
                typeof(RankingButton), typeof(MatchHistoryButton), typeof(SocialButton), typeof(ProfileButton), typeof(NewsButton),
                typeof(SettingsButton),
            },
            [typeof(InventoryDialog)] = new[] { typeof(BackButton) },
        };

        // The concrete component a dialog's field of an abstract type holds.
        private static readonly Dictionary<Type, (string Field, Type Concrete)[]> Concrete = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(CardInventoryDialog)] = new[] { ("cardToBeFoundPanel", typeof(UndiscoveredCardsPanel)), ("lockedPanel", typeof(LockedCardsPanel)) },
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(InventoryDialogPerksItem)] = new[] { ("equipmentPlaceholder", typeof(EquipmentHolder)) },
            [typeof(CardInventoryDialog)] = new[] { ("curvePlaceholder", typeof(UICurve)), ("topBarPlaceholder", typeof(TopBar)) },
        };

        // Dialogs whose prefabs nest shared prefabs (card and equipment holders) deeper than the placeholder depth.
        private static readonly HashSet<Type> Nested = new HashSet<Type>
        {
            typeof(InventoryDialog), typeof(CardInventoryDialog), typeof(CardInfoDialog), typeof(CardEquipDialog), typeof(CardUpgradeDialog),
            typeof(EquipmentDialog), typeof(EquipmentInfoDialog), typeof(CardHolder), typeof(EquipmentHolder),
        };

        private const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // What config assets and components hold in their assets: rows per rarity or weapon type, pooled row and item prefabs.
        private static readonly Dictionary<Type, Action<Object>> Rows = new Dictionary<Type, Action<Object>>
        {
            [typeof(CardUIConfig)] = RowPer("cardUIConfigs", "CardRarity", Rarity.Members) + RowPer("cardTypeIcons", "WeaponType", WeaponType.Members),
            [typeof(EquipmentUIConfig)] = RowPer("equipmentUIConfigs", "EquipmentRarity", Rarity.Members),
            [typeof(InventoryPresetInfoPanel)] = RowPer("presetInfoData", "weaponType", WeaponType.Members),
            [typeof(CardHolderCurveItemController)] = Pooled(typeof(CardHolder)),
            [typeof(CardRenderController)] = target =>
            {
                PoolObject item = Pool(typeof(CardHolder), typeof(CardHolderPoolObject));
                Placeholders.SetField(item, "cardHolder", item.GetComponent<CardHolder>());
                Placeholders.SetField(target, "itemPrefab", item);
                Placeholders.SetField(target, "columns", 4);
                Placeholders.SetField(target, "poolName", nameof(CardRenderController));
                ScreenSized(target, "scrollRect");
            },
        };

        private static readonly HashSet<Object> Filled = new HashSet<Object>();

        // An array field with one row per key (the row's key field is a Serializable* holder of the key).
        private static Action<Object> RowPer(string field, string keyField, IEnumerable<TAStringEnum> keys)
        {
            return target =>
            {
                Type element = target.GetType().GetField(field, AllFields).FieldType.GetElementType();
                FieldInfo key = element.GetField(keyField, AllFields);
                Array rows = Array.CreateInstance(element, keys.Count());
                int i = 0;
                foreach (TAStringEnum member in keys)
                {
                    object row = Activator.CreateInstance(element, true);
                    key.SetValue(row, Activator.CreateInstance(key.FieldType, member));
                    Placeholders.Fill(row);
                    rows.SetValue(row, i++);
                }
                Placeholders.SetField(target, field, rows);
            };
        }

        // A curve item controller's pooled row (a horizontal layout group) and item prefabs, four items a row.
        private static Action<Object> Pooled(Type item)
        {
            return target =>
            {
                Placeholders.SetField(target, "rowPrefab", Pool(typeof(HorizontalLayoutGroup)));
                Placeholders.SetField(target, "itemPrefab", Pool(item));
                Placeholders.SetField(target, "itemPerRow", 4);
                Placeholders.SetField(target, "poolName", target.GetType().Name);
            };
        }

        // A scroll view as big as the reference screen, so that rows are in view.
        private static void ScreenSized(Object target, string field)
        {
            Component view = (Component)target.GetType().BaseType.BaseType.BaseType.GetField(field, AllFields).GetValue(target);
            ((RectTransform)view.transform).sizeDelta = new Vector2(1920f, 1080f);
        }

        private static PoolObject Pool(Type type, Type pool = null)
        {
            return (PoolObject)Create(type).gameObject.AddComponent(pool ?? typeof(PoolObject));
        }

        public static Component Create(Type type)
        {
            Component prefab = Engine.CreatePrefab(type);
            if (Contents.TryGetValue(type, out Type[] contents))
            {
                foreach (Type content in contents)
                {
                    Child(prefab, content, char.ToLowerInvariant(content.Name[0]) + content.Name.Substring(1));
                }
            }
            if (Concrete.TryGetValue(type, out (string Field, Type Concrete)[] concrete))
            {
                foreach ((string field, Type held) in concrete)
                {
                    Placeholders.SetField(prefab, field, Child(prefab, held, field));
                }
            }
            foreach (Component owner in prefab.GetComponentsInChildren<Component>())
            {
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        object placeholder = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
                        Placeholders.SetField(placeholder, "prefab", Create(holds).gameObject);
                    }
                }
            }
            // Links first, then one level deeper, so that the deeper blanks link to their holders too.
            for (int pass = Nested.Contains(type) ? 3 : 0; ; pass--)
            {
                Component[] components = prefab.GetComponentsInChildren<Component>();
                foreach (Component component in components)
                {
                    Complete(component, false);
                }
                if (pass == 0)
                {
                    break;
                }
                foreach (Component component in components)
                {
                    Placeholders.Fill(component, 1);
                }
            }
            foreach (Component component in prefab.GetComponentsInChildren<Component>())
            {
                Complete(component, true);
                if (Rows.TryGetValue(component.GetType(), out Action<Object> fill))
                {
                    fill(component);
                }
            }
            return prefab;
        }

        private static Component Child(Component parent, Type type, string name)
        {
            GameObject child = new GameObject(name);
            child.AddComponent<RectTransform>();
            child.SetActive(false);
            child.transform.SetParent(parent.transform, false);
            Component component = child.AddComponent(type);
            Placeholders.Fill(component);
            child.SetActive(true);
            return component;
        }

        // Past the placeholder depth a child's reference to the component that holds it stays null: in the asset it
        // is that ancestor (a card holder's progress bar names its card holder). Config assets get their per-rarity rows.
        private static void Complete(Component component, bool assets)
        {
            if (component == null)
            {
                return;
            }
            for (Type type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    Object value = field.GetValue(component) as Object;
                    if (assets && value is ScriptableObject asset && Rows.TryGetValue(asset.GetType(), out Action<Object> fill) && Filled.Add(asset))
                    {
                        fill(asset);
                    }
                    // A blank made for it below the component gives way to the holder.
                    Component blank = value is Component made && made.transform.parent == component.transform ? made : null;
                    for (Transform parent = component.transform.parent; !assets && (value == null || blank != null) && typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) && parent != null; parent = parent.parent)
                    {
                        Component holder = parent.gameObject.GetComponent(field.FieldType);
                        if (holder != null)
                        {
                            field.SetValue(component, holder);
                            if (blank != null)
                            {
                                Object.DestroyImmediate(blank.gameObject);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }
}
