/*
 * Shows how the player's PvP rank changed after a battle and reports back when that display is
 * done. Create instantiates the prefab inactive. Init compares the ranks, activates one of three
 * panels and plays a rank-up or rank-down sound, and OnActive starts that panel's timer or
 * animation. When the panel raises Completed, the decrease and unchanged paths call the close
 * callback. The increase path also stores a RankUpData on the current player, plays the rank's
 * cutscene if one is named, and closes the dialog.
 */
using System;
using TaltaTix.Dialog;
using TaltaTix.Hope.Cutscene;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UI.Rank;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.ResourceMamanagement;
using TaltaTix.Sound;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class RankProgressDialog : BaseProgressDialog
    {
        private const string assetPath = "AssetBundles/UI/Dialogs/RankProgressDialog";
        
        public override DialogLayer GetDialogLayer { get { return DialogLayer.Normal; } }

        [SerializeField]
        private RankProgressDialogPanelChange panelRankIncrease;
        [SerializeField]
        private RankProgressDialogPanelChange panelRankDecrease;
        [SerializeField]
        private RankProgressDialogPanel panelRankUnchanged;

        [SerializeField]
        private GameObject rankInfoPanelHolder;
        [SerializeField]
        private Transform rankInfoPanelContent;
        
        private Action closeCallback;

        private PVPRank rankBeforeBattle, rankAfterBattle;
        private RankProgressDialogPanel activePanel;
        
        private void Awake()
        {
            panelRankDecrease.Completed += OnRankDecreaseCompleted;
            panelRankIncrease.Completed += OnRankIncreaseCompleted;
            panelRankUnchanged.Completed += OnRankUnchangedCompleted;
        }

        /// <summary>
        /// The instance is left inactive so Init can pick a panel before OnActive starts it.
        /// </summary>
        public static RankProgressDialog Create()
        {
            RankProgressDialog prefab = Singleton<ResourceManager>.Instance.LoadAsset<RankProgressDialog>(assetPath);
            RankProgressDialog dialog = Instantiate(prefab);
            dialog.gameObject.SetActive(false);
            return dialog;
        }
        
        /// <summary>
        /// Ranks are compared by their integer Rank, so exactly one of the three checks matches.
        /// The unchanged panel shows the new rank, while a change panel starts from the old rank
        /// and animates toward the new one; for example, 2 before and 4 after selects the increase
        /// panel with ranks 2 and 4.
        /// </summary>
        public void Init(PVPRank rankA, PVPRank rankB, Action callback)
        {
            rankBeforeBattle = rankA;
            rankAfterBattle = rankB;
            closeCallback = callback;
            
            if (rankBeforeBattle.Rank == rankAfterBattle.Rank)
            {
                SetActivePanel(panelRankUnchanged);
                panelRankUnchanged.SetData(rankAfterBattle);
                panelRankUnchanged.SetBackground(rankAfterBattle.GetRankFlagSprite());
            }

            if (rankBeforeBattle.Rank < rankAfterBattle.Rank)
            {
                SetActivePanel(panelRankIncrease);
                panelRankIncrease.SetData(rankBeforeBattle);
                panelRankIncrease.SetBackground(rankBeforeBattle.GetRankFlagSprite());
                panelRankIncrease.SetRanks(rankBeforeBattle.Rank, rankAfterBattle.Rank);
                Singleton<SoundManager>.Instance.Play(SoundIDs.PVPRankUp.Path, false, 1f);
            }

            if (rankBeforeBattle.Rank > rankAfterBattle.Rank)
            {
                SetActivePanel(panelRankDecrease);
                panelRankDecrease.SetData(rankBeforeBattle);
                panelRankDecrease.SetBackground(rankBeforeBattle.GetRankFlagSprite());
                panelRankDecrease.SetRanks(rankBeforeBattle.Rank, rankAfterBattle.Rank);
                Singleton<SoundManager>.Instance.Play(SoundIDs.PVPRankDown.Path, false, 1f);
            }
        }

        /// <summary>
        /// Passing null hides all three panels and clears activePanel.
        /// </summary>
        private void SetActivePanel(RankProgressDialogPanel panel)
        {
            panelRankIncrease.gameObject.SetActive(panel == panelRankIncrease);
            panelRankDecrease.gameObject.SetActive(panel == panelRankDecrease);
            panelRankUnchanged.gameObject.SetActive(panel == panelRankUnchanged);
            activePanel = panel;
        }

        /// <summary>
        /// Each handler unsubscribes itself, so a second Completed from the same panel does not
        /// reach this dialog again.
        /// </summary>
        private void OnRankDecreaseCompleted()
        {
            panelRankDecrease.Completed -= OnRankDecreaseCompleted;
            closeCallback?.Invoke();
        }
        
        private void OnRankUnchangedCompleted()
        {
            panelRankUnchanged.Completed -= OnRankUnchangedCompleted;
            closeCallback?.Invoke();
        }
        
        /// <summary>
        /// Before any cutscene starts, the panels are hidden and the rank info panel is shown. The
        /// callback is passed to CutScenesPlayer.Play when the cutscene name parses to a
        /// CutsceneIDs value. It is invoked directly when the name is empty or cannot be parsed.
        /// </summary>
        private void OnRankIncreaseCompleted()
        {
            panelRankIncrease.Completed -= OnRankIncreaseCompleted;
            SetActivePanel(null);
            rankInfoPanelHolder.SetActive(true);
            
            Singleton<PlayerManager>.Instance.CurrentPlayer.SetRankUpData(new RankUpData(rankBeforeBattle, rankAfterBattle));
            string cutsceneString = rankAfterBattle.RankUpCutscene;
            if (!string.IsNullOrEmpty(cutsceneString))
            {
                CutsceneIDs cutsceneId = TAStringEnum<CutsceneIDs>.FromString(cutsceneString);
                if (cutsceneId != null)
                {
                    CutScenesPlayer.Play(cutsceneId, closeCallback);
                }
                else
                {
                    Debug.LogAssertion($"Rank up cutscene not found : {cutsceneString}");
                    closeCallback?.Invoke();
                }
            }
            else
            {
                closeCallback?.Invoke();
            }
            // Close runs on every branch, right after the cutscene has been started or the
            // callback has run.
            Close();
        }
        
        /// <summary>
        /// Before Init there is no active panel, so nothing starts and no Completed event follows.
        /// </summary>
        protected override void OnActive()
        {
            base.OnActive();
            
            if (activePanel != null)
            {
                activePanel.OnActive();
            }
        }
    }
}
