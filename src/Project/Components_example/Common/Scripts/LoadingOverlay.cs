/*
 * Provides a shared loading overlay controlled through static calls. The first instance to wake
 * becomes the main overlay, and a count of ShowLoading calls without a parent keeps it visible
 * until each is matched by LoadingFinish. A call with a parent instead clones the main overlay
 * under that parent, outside the count. ShowLoadingTimer reuses the main overlay's progress bar,
 * and its finish callbacks are dropped when the overlay hides.
 */
using TaltaTix.Utilities.Inspector;
using TaltaTix.UI;
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class LoadingOverlay : MonoBehaviour
    {
        #region Static variables and Property
        private static LoadingOverlay mainOverlay = null;

        private static int loadingCount;

        public static bool IsShowing
        {
            get { return loadingCount > 0; }
        }
        #endregion

        #region Unity
        private void Awake()
        {
            if (mainOverlay == null)
            {
                // Later instances leave the static reference alone, so only this one is shown and
                // hidden by the count.
                mainOverlay = this;
                mainOverlay.gameObject.SetActive(false);
                loadingCount = 0;
            }
        }
        #endregion

        #region Structure
        /// <summary>
        /// Shows the loading overlay.
        /// </summary>
        /// <returns>Loading overlay.</returns>
        /// <param name="transparent">If set to <c>true</c> transparent.</param>
        /// <param name="parent">No rule set shows main overlay.</param>
        public static LoadingOverlay ShowLoading(bool transparent = false, Transform parent = null)
        {
            LoadingOverlay loaingOverlayHolder = null;

            if (parent == null)
            {
                loadingCount++;
                UpdateOverlayActiveStatus();
                loaingOverlayHolder = mainOverlay;
            }
            else
            {
                // The clone is not counted, so LoadingFinish never hides it; the caller holds the
                // returned instance.
                loaingOverlayHolder = Instantiate(mainOverlay, parent, false);
                loaingOverlayHolder.gameObject.SetActive(true);
            }

            if (transparent)
            {
                loaingOverlayHolder.SetAsTransparent();
            }
            else
            {
                loaingOverlayHolder.SetAsSolid();
            }

            return loaingOverlayHolder;
        }

        public static void ShowLoadingTimer(bool isCountdown, float startValue, float endValue, float time, System.Action callback, float delay = 0.0f)
        {
            mainOverlay.progressBar.gameObject.SetActive(true);
            // Callbacks pile up with each call until the count reaches zero and
            // UpdateOverlayActiveStatus clears them.
            mainOverlay.progressBar.AnimationSetValueFinished += callback;

            // A countdown passes endValue and startValue to the bar in reverse order, so it runs
            // from endValue to startValue.
            if (isCountdown)
            {
                mainOverlay.progressBar.Init(endValue, startValue, endValue);
                mainOverlay.progressBar.SetValueWithAnimation(endValue, startValue, time, delay);
                return;
            }

            mainOverlay.progressBar.Init(startValue, startValue, endValue);
            mainOverlay.progressBar.SetValueWithAnimation(startValue, endValue, time, delay);
        }
            
        /// <summary>
        /// It ensures LoadingOverlat doesn't block UI input.
        /// </summary>
        public static void LoadingFinish()
        {
            loadingCount--;

            // An unmatched call is logged and the count held at zero, so a later ShowLoading still
            // shows the overlay.
            if (loadingCount < 0)
            {
                loadingCount = 0;
                Debug.LogAssertion("Loading count shouldn't less than zero. Somewhere call close without open loading overlay properly.");
            }
            UpdateOverlayActiveStatus();
        }

        public void SetAsSolid()
        {
            backgroundSolid.SetActive(true);
            backgroundTransparent.SetActive(false);
        }

        public void SetAsTransparent()
        {
            backgroundSolid.SetActive(false);
            backgroundTransparent.SetActive(true);
        }

        private static void UpdateOverlayActiveStatus()
        {
            Debug.Assert(mainOverlay != null, "Main overlay cannot be null.");

            var isActiveOfMainOverlayOld = mainOverlay.gameObject.activeSelf;

            // Only acts on a change of state, so repeated calls at the same count do nothing.
            if (IsShowing != isActiveOfMainOverlayOld)
            {
                if (IsShowing == false)
                {
                    // Clearing the event on hide keeps callbacks from one timer from carrying into
                    // the next showing.
                    mainOverlay.progressBar.AnimationSetValueFinished = null;
                }

                mainOverlay.gameObject.SetActive(IsShowing);
            }
        }
        #endregion

        #region Property
        [SerializeField, NotNull]
        TAProgressBar progressBar;

        [SerializeField, NotNull]
        GameObject backgroundSolid;

        [SerializeField, NotNull]
        GameObject backgroundTransparent;

        [SerializeField, NotNull]
        Transform mainOverlayHolder;
        #endregion
    }
}
