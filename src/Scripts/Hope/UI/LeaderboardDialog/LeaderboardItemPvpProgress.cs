/*
 * Shows how far a row moved: an up or down marker and the size of the change, with all of them
 * hidden when nothing changed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.Leaderboard
{
    public class LeaderboardItemPvpProgress : MonoBehaviour
    {
        [SerializeField] private GameObject progressIncreased;
        [SerializeField] private GameObject progressDecreased;
        [SerializeField] private Text progressCaption;

        public void SetPvpRaiting(int current, int last)
        {
            // The delta is last minus current. For last 5 and current 3 it is 2, so the increased
            // marker shows and the caption reads "2".
            int deltaRaiting = last - current;
            string rateCaption = Mathf.Abs(deltaRaiting).ToString();

            progressIncreased.SetActive(deltaRaiting > 0);
            progressDecreased.SetActive(deltaRaiting < 0);
            progressCaption.gameObject.SetActive(deltaRaiting != 0);
            progressCaption.text = rateCaption;
        }

    }
}
