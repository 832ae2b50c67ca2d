/*
 * On activation, looks up the PVP rank for the main gameplay manager's current PVP scene. It uses
 * that rank to load the background and rank icon sprites through the resource manager and to set
 * the localized scene title and subtitle. Both asset paths are built by appending the rank's Scene
 * value to a fixed prefix.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.ResourceMamanagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow
{
    public class PlaceDialog : BaseDialog
    {
        private const string backgroundPath = "AssetBundles/UI/BattleIntroduction/Background/";
        /// <summary>
        /// This prefix has no trailing slash, so a Scene value S resolves to an icon named
        /// IconRankS inside the Icon folder, while the background resolves to a file named S inside
        /// the Background folder.
        /// </summary>
        private const string iconPath = "AssetBundles/UI/BattleIntroduction/Icon/IconRank";

        [SerializeField] private Image backgroundImg;
        [SerializeField] private Image iconImg;
        [SerializeField] private LocalizedText sceneTitleText;
        [SerializeField] private LocalizedText sceneSubTitleText;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        protected override void OnActive()
        {
            PVPRank pvpRank = Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GetPVPRankByScene(MonoSingleton<MainGameplayManager>.Instance.PVPScene);

            backgroundImg.sprite = Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(backgroundPath + pvpRank.Scene);
            iconImg.sprite = Singleton<ResourceManager>.Instance.LoadAsset<Sprite>(iconPath + pvpRank.Scene);

            // The title is localized and then upper-cased; the subtitle keeps its localized
            // casing.
            sceneTitleText.text = pvpRank.SceneName.Get().ToUpper();
            sceneSubTitleText.text = pvpRank.SceneYear.Get();
        }
    }
}
