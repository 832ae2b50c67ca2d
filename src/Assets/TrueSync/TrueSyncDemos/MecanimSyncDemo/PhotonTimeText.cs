/*
 * Shows in a Text label the TrueSync clock next to the real seconds elapsed since StartTimer last
 * ran. Before StartTimer is called, startRealTime is zero, so the second figure counts from
 * startup.
 */
using TrueSync;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.Utilities
{
    public class PhotonTimeText : MonoBehaviour
    {
        private Text label;
        private float startRealTime;

        private void Awake()
        {
            label = GetComponent<Text>();
        }

        public void StartTimer()
        {
            startRealTime = Time.realtimeSinceStartup;
        }

        private void Update()
        {
            label.text = "PhotonTime: " + TrueSyncManager.Time.ToString() + "\nUpdate Time: " + (Time.realtimeSinceStartup - startRealTime);
        }
    }
}
