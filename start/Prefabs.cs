// What the dialog prefabs hold beyond the fields their classes name: Unity keeps these panels and buttons in the
// prefab assets, so the start adds them as blank children when it makes each dialog's prefab.
using System;
using System.Collections.Generic;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.MainMenu;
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
            [typeof(TaltaTix.Hope.UI.BattleFlow.MatchmakingDialog)] = new[] { typeof(CancelMatchmakingButton) },
        };

        // Prefabs whose contents a table of child types can't say: the start fills them in code.
        private static readonly Dictionary<Type, Action<Component>> Builders = new Dictionary<Type, Action<Component>>
        {
            [typeof(TaltaTix.Hope.UI.BattleFlow.Battle.BattleDialog)] = Battle.FillBattleDialog,
            [typeof(TaltaTix.Hope.UI.BattleFlow.Result.BattleResultDialog)] = Battle.FillBattleResultDialog,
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
            if (Builders.TryGetValue(type, out Action<Component> build))
            {
                build(prefab);
            }
            return prefab;
        }
    }
}
