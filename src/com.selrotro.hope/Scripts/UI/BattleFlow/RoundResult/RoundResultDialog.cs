/*
 * Shows the outcome of a single round. Each Show method passes a localized title and the round
 * result to UpdateInfo, which plays sounds, sets the header, and switches between the PVP and
 * tutorial info blocks. Outside the tutorial, UpdateInfo also shows the flawless and close-call
 * badges according to the result flags and writes damage done and damage avoided. In the tutorial
 * both badges are hidden and the damage texts keep their previous values.
 */
using TaltaTix.Dialog;
using TaltaTix.Hope.Battle;
using TaltaTix.Hope.MainGameplay.Manager;
using TaltaTix.Hope.Sound;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Localization;
using TaltaTix.Sound;
using TaltaTix.Sound.Enum;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.RoundResult
{
    public class RoundResultDialog : BaseDialog
    {
        [SerializeField] private Text header;

        [SerializeField] public GameObject pvpInfo;
        [SerializeField] public GameObject tutorialInfo;

        [SerializeField] public Text damageDoneValue;
        [SerializeField] public Text damageAvoidedValue;

        [SerializeField] public GameObject flawless;
        [SerializeField] public GameObject closeCall;

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;

        public void ShowTutorialWinPanel()
        {
            // In tutorial mode none of the result's fields are read, because every use is guarded
            // by the tutorial flag.
            UpdateInfo("battle/round-result/won-title".Get(), true, default(BattleRoundResult));
        }

        public void ShowWinPanel(BattleRoundResult result)
        {
            UpdateInfo("battle/round-result/won-title".Get(), false, result);
        }

        public void ShowLostPanel(BattleRoundResult result)
        {
            UpdateInfo("battle/round-result/lost-title".Get(), false, result);
        }

        public void ShowDrawPanel(BattleRoundResult result)
        {
            UpdateInfo("battle/round-result/draw-title".Get(), false, result);
        }

        private void UpdateInfo(string headerText, bool isTutorial, BattleRoundResult result)
        {
            if (!isTutorial)
            {
                // Flawless and close-call rounds get an extra sound on top of the result screen
                // sound, and the two sounds play together.
                if (result.FlawlessVictory || result.CloseCall)
                {
                    Singleton<SoundManager>.Instance.Play(SoundIDs.Flawless.Path, isLoop: false);
                }
            }

            Singleton<SoundManager>.Instance.Play(SoundIDs.ResultScreen.Path, isLoop: false);
            
            header.text = headerText;
            pvpInfo.SetActive(!isTutorial);
            tutorialInfo.SetActive(isTutorial);
            flawless.SetActive(!isTutorial && result.FlawlessVictory);
            closeCall.SetActive(!isTutorial && result.CloseCall);
            if (!isTutorial)
            {
                damageDoneValue.text = result.DamageDone.ToString();
                damageAvoidedValue.text = result.DamageAvoided.ToString();
            }
        }
    }
}
