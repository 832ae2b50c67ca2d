// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using System.Reflection;
using TaltaTix.Hope.UI.AchievementsManagement;
using TaltaTix.Hope.UI.Clans;
using TaltaTix.Hope.UI.Clans.Tournament;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope;
using TaltaTix.Hope.SettingsManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.UI.Inventory;
using TaltaTix.Hope.UI.Leaderboard;
using TaltaTix.Hope.UI.LootBox;
using TaltaTix.Hope.UI.MainMenu;
using TaltaTix.Hope.UI.MatchHistory;
using TaltaTix.Hope.UI.News;
using TaltaTix.Hope.UI.PlayerProfile;
using TaltaTix.Hope.UI.QuestManagement;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UI.Settings;
using TaltaTix.Hope.UI.Shop;
using TaltaTix.Hope.UI.Social;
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
            [typeof(AchievementsDialog)] = new[] { typeof(TopBar) },
            [typeof(MatchHistoryDialog)] = new[] { typeof(TopBar) },
            [typeof(PlayerProfileDialog)] = new[] { typeof(TopBar) },
            [typeof(SocialNotConnectedDialog)] = new[] { typeof(TopBar) },
            [typeof(SocialFriendsListDialog)] = new[] { typeof(TopBar) },
            [typeof(InventoryDialog)] = new[] { typeof(TopBar) },
            [typeof(TournamentDialog)] = new[] { typeof(TopBar) },
            [typeof(NewSettingDialog)] = new[]
            {
                typeof(DebugInfoBottomPanel), typeof(ChangeLanguageButton), typeof(HelpButton), typeof(RateUsButton),
                typeof(RedeemCodeButton), typeof(ContactUsButton), typeof(FAQButton), typeof(ButtonCredits),
            },
        };

        // The shared prefab each PrefabPlaceholder field of a component places (its asset names it).
        private static readonly Dictionary<Type, (string Field, Type Holds)[]> Placed = new Dictionary<Type, (string, Type)[]>
        {
            [typeof(QuestDialog)] = new[] { ("prefabPlaceholder", typeof(TopBar)) },
            [typeof(LootBoxDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(ShopDialog)] = new[] { ("topBarPlaceHolder", typeof(TopBar)) },
            [typeof(LeaderboardDialog)] = new[] { ("topbarPlaceholder", typeof(TopBar)) },
            [typeof(ClanDialog)] = new[] { ("topBarPrefabPlaceHolder", typeof(TopBar)) },
            [typeof(NewsDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
            [typeof(NewSettingDialog)] = new[] { ("prefabPlaceHolder", typeof(TopBar)) },
            [typeof(PVPRankInfoDialog)] = new[] { ("topBarPlaceholder", typeof(TopBar)) },
        };

        // What a component's asset holds beyond its blank fields, made in code.
        private static readonly Dictionary<Type, Action<Component>> Built = new Dictionary<Type, Action<Component>>
        {
            [typeof(MainMenuDialog)] = MainMenuBadgesAndToggles,
            [typeof(ToggleChangeGraphicQuality)] = QualityToggles,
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
                if (Built.TryGetValue(owner.GetType(), out Action<Component> build))
                {
                    build(owner);
                }
                if (Placed.TryGetValue(owner.GetType(), out (string Field, Type Holds)[] placed))
                {
                    foreach ((string field, Type holds) in placed)
                    {
                        object placeholder = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
                        Placeholders.SetField(placeholder, "prefab", Engine.CreatePrefab(holds).gameObject);
                    }
                }
            }
            return prefab;
        }

        // The hub's badges, each on its button (a count up to 99, then "99+"), listed in the notification controller;
        // and one preset tab per weapon type in the preset toggles panel, in one toggle group.
        private static void MainMenuBadgesAndToggles(Component dialog)
        {
            (string Button, Type Badge)[] badges =
            {
                ("questButton", typeof(QuestUINotification)), ("shopButton", typeof(ShopUINotification)),
                ("lootBoxButton", typeof(LootBoxUINotification)), ("dailyRewardsButton", typeof(DailyRewardsUINotification)),
                ("achievementButton", typeof(AchievementUINotification)), ("newsButton", typeof(NewsUINotification)),
                ("clanButton", typeof(ClanUINotification)), ("inventoryButton", typeof(InventoryUINotification)),
            };
            List<BaseUINotification> notifications = new List<BaseUINotification>();
            foreach ((string button, Type badge) in badges)
            {
                BaseUINotification notification = (BaseUINotification)Child(dialog.transform.Find(button), badge, null);
                Placeholders.SetField(notification, "maxCount", 99);
                Placeholders.SetField(notification, "maxCountDisplayText", "99+");
                notifications.Add(notification);
            }
            Component controller = dialog.transform.Find("notificationController").GetComponent<UINotificationController>();
            Placeholders.SetField(controller, "notifications", notifications);

            Transform panel = dialog.transform.Find("presetTypeTogglesPanel");
            ToggleGroup group = panel.gameObject.AddComponent<ToggleGroup>();
            WeaponType[] types = { WeaponType.LongSword, WeaponType.SwordAndShield, WeaponType.GreatWeapon };
            TabPresetWeaponTypeToggle[] toggles = new TabPresetWeaponTypeToggle[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                string name = char.ToLowerInvariant(types[i].Shorten[0]) + types[i].Shorten.Substring(1) + "PresetToggle";
                toggles[i] = (TabPresetWeaponTypeToggle)Child(panel, typeof(TabPresetWeaponTypeToggle), name);
                Placeholders.SetField(toggles[i], "weaponType", (SerializableWeaponType)types[i]);
                Placeholders.SetField(toggles[i], "buttonIndex", i);
                toggles[i].group = group;
            }
            Placeholders.SetField(panel.GetComponent<PresetWeaponTypeTogglesPanel>(), "presetTypeToggles", toggles);
        }

        // One toggle per quality level (the dialog switches the others off itself).
        private static void QualityToggles(Component owner)
        {
            FieldInfo field = owner.GetType().GetField("graphicQualitySettings", BindingFlags.Instance | BindingFlags.NonPublic);
            GraphicSettings[] levels = (GraphicSettings[])Enum.GetValues(typeof(GraphicSettings));
            Array settings = Array.CreateInstance(field.FieldType.GetElementType(), levels.Length);
            for (int i = 0; i < levels.Length; i++)
            {
                Toggle toggle = (Toggle)Child(owner.transform, typeof(Toggle), char.ToLowerInvariant(levels[i].ToString()[0]) + levels[i].ToString().Substring(1) + "QualityToggle");
                object setting = settings.GetValue(i);
                Placeholders.SetField(setting, "GraphicSetting", levels[i]);
                Placeholders.SetField(setting, "Toggle", toggle);
                settings.SetValue(setting, i);
            }
            field.SetValue(owner, settings);
        }

        private static Component Child(Transform parent, Type type, string name)
        {
            GameObject child = new GameObject(name ?? char.ToLowerInvariant(type.Name[0]) + type.Name.Substring(1));
            child.SetActive(false);
            child.transform.SetParent(parent, false);
            Component component = child.AddComponent(type);
            Placeholders.Fill(component);
            child.SetActive(true);
            return component;
        }
    }
}
