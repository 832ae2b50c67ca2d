/*
 * Runs after the first combat to take the player through character creation. A fresh run waits on
 * the trigger for the next scene change reported by GameSceneManager; a recovered run skips that
 * wait. If the player profile has no character yet, the shop opens on its character panel with the
 * tabs, back button and title hidden. After the character setting is saved, the music stops with a
 * fade, the intro cutscene plays and is logged, and the shop is closed.
 */
namespace Tutorial.Sets.Combat.Sequences
{
    using System.Collections;
    using TaltaTix.Dialog;
    using TaltaTix.GameScene;
    using TaltaTix.Hope.Analytics;
    using TaltaTix.Hope.Cutscene;
    using TaltaTix.Hope.Sound;
    using TaltaTix.Hope.Tutorial;
    using TaltaTix.Hope.UI.Common;
    using TaltaTix.Hope.UI.Shop;
    using TaltaTix.Sound;
    using TaltaTix.Sound.Enum;
    using TaltaTix.Utilities;
    using UnityEngine;

    /// <summary>
    /// After first combat, introduce character.
    /// </summary>
    public class SequenceCharacterCreation1 : TutorialSequence
    {
        private CharacterShopPanel characterShop;

        public SequenceCharacterCreation1(ITutorialEventHandler handler) : base(handler) { }

        public override TutorialCheckpoint Checkpoint => TutorialCheckpoint.CombatCharacterComplete;

        protected override void OnStart() { }

        protected override IEnumerator OnUpdateRoutine()
        {
            if (!IsRecovery)
            {
                trigger.Reset();

                // OnSceneLoaded unsubscribes itself, so only the first scene change after this
                // point finishes the trigger.
                Singleton<GameSceneManager>.Instance.SceneChanged += OnSceneLoaded;

                yield return trigger;
            }

            // When a character already exists, the routine ends here and both the shop and the
            // cutscene are skipped.
            if (!TaltaTix.Hope.PlayerManagement.CurrentPlayer.Profile.CharacterCreated)
            {
                trigger.Reset();

                var shopDialog = DialogManager.Instance.Factory.Create<ShopDialog>();
                shopDialog.SelectTab(ShopPanelType.Character);

                DialogManager.Instance.ShowDialog(shopDialog);
                yield return new WaitDialogOpened(shopDialog);

                // No tabs
                shopDialog.GetComponentInChildren<ShopTabToggle>().transform.parent.gameObject.SetActive(false);

                // Disable back button
                shopDialog.GetBackButton().transform.parent.gameObject.SetActive(false);
                shopDialog.GetTitleElement().gameObject.SetActive(false);

                // The true argument lets the search include inactive children.
                characterShop = shopDialog.GetComponentInChildren<CharacterShopPanel>(true);
                characterShop.SavedCharacterSetting += OnSaveSetting;

                yield return trigger;

                trigger.Reset();
                // Stops the music with the default fade time before the cutscene starts;
                // OnIntroVideoComplete restarts the main theme afterwards.
                Singleton<SoundManager>.Instance.Stop(SoundTypeID.Music, true, SoundFadeVolume.DefaultConfig.FadingTime);
                CutScenesPlayer.Play(CutsceneIDs.IntroEvandria, OnIntroVideoComplete);

                HopeAnalytics.Instance.General.LogCutsceneEvandria();

                // clean up
                shopDialog.Close();
            }
        }

        private void OnSaveSetting()
        {
            characterShop.SavedCharacterSetting -= OnSaveSetting;
            trigger.Finish();
        }

        /// <summary>
        /// Called by the cutscene player on completion; it restarts the main theme, which was
        /// stopped before the cutscene.
        /// </summary>
        private void OnIntroVideoComplete()
        {
            Singleton<SoundManager>.Instance.Play(SoundIDs.MainTheme.Path, true, volumeMultiplier: 1.0f);
        }

        private void OnSceneLoaded(string scene)
        {
            trigger.Finish();
            Singleton<GameSceneManager>.Instance.SceneChanged -= OnSceneLoaded;
        }
    }
}
