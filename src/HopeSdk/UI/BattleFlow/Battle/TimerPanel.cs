// The round clock on the battle dialog: shows the seconds left, in the overtime colour while overtime runs.
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.BattleFlow.Battle
{
    public class TimerPanel : MonoBehaviour
    {
        [SerializeField] private Text timerText;
        [SerializeField] private Color normalColor = Color.white;
        [SerializeField] private Color overtimeColor = Color.red;

        public void Init()
        {
            timerText.text = string.Empty;
            EndOvertime();
        }

        public void SetText(string text)
        {
            timerText.text = text;
        }

        public void StartOvertime()
        {
            timerText.color = overtimeColor;
        }

        public void EndOvertime()
        {
            timerText.color = normalColor;
        }
    }
}
