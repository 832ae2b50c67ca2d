/*
 * Drives the download step before the game starts and shows its progress. The dialog subscribes to
 * the asset bundle manager's progress, finish, failure and size events when it is created, and
 * removes those subscriptions when it closes. Init hides the labels and then checks sizes. From
 * there control goes to a download warning or straight to the bundle download. After that it
 * preloads remote resources and finishes by raising AllDownloadFinished, either at once or when
 * the start button is clicked. Any failure shows an error and restarts into the "Loader" scene.
 */
using System;
using TaltaTix.AssetBundle;
using TaltaTix.Dialog;
using TaltaTix.Hope.UI.Common;
using TaltaTix.Hope.UI.Title;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.AssetBundle
{
   public class AssetBundleProgressDialog : BaseDialog
   {
      /// <summary>
      /// The one open instance: Show sets it, OnClosed clears it, and CloseDialog reads it.
      /// </summary>
      private static AssetBundleProgressDialog currentDialog;


      [SerializeField] [NotNull] private ProgressBar progressBar;
      [SerializeField] [NotNull] private Text progressText;
      [SerializeField] [NotNull] private Text timeText;
      [SerializeField] [NotNull] private HopeButton startGameButton;
      [SerializeField] [NotNull] private GameObject startGameGroup;


      /// <summary>
      /// Preloader for remote resources. Its Downloaded and Total counts feed the progress bar once
      /// the bundles are done.
      /// </summary>
      private readonly RemoteResourcesPreloader remoteResourcePreloader = new RemoteResourcesPreloader();

      /// <summary>
      /// Byte totals reported for bundles and videos; totalDownloadSize adds them, and a sum above
      /// zero means there is something to download or something was downloaded.
      /// </summary>
      private long totalAssetBundleSize;
      private long totalVideoSize;

      /// <summary>
      /// Bytes received so far, shown against totalDownloadSize in UpdateProgressBar.
      /// </summary>
      private long downloadedAssetBundleSize;
      private long downloadedVideoSize;

      private bool isBundleDownloaded;
      private bool isDownloadingBundles;

      /// <summary>
      /// Set by Init; ShowProgressBar calls HideContent on it, so Init must run before any progress
      /// bar is shown.
      /// </summary>
      private TitleDialog titleDialog;


      public override DialogLayer GetDialogLayer
      {
         get { return DialogLayer.Normal; }
      }

      private long totalDownloadSize
      {
         get { return totalAssetBundleSize + totalVideoSize; }
      }


      public event Action AllDownloadFinished;


      protected override void OnCreated()
      {
         base.OnCreated();

         SubscribeToAssetBundleManagerEvent();
      }

      protected override void OnClosed()
      {
         base.OnClosed();
         UnsubscribeToAssetBundleManagerEvent();
         currentDialog = null;
      }

      /// <summary>
      /// Resets the labels, hides the progress bar and start button group, then checks sizes right
      /// away.
      /// </summary>
      public void Init(TitleDialog titleDialog)
      {
         this.titleDialog = titleDialog;

         timeText.text = string.Empty;
         progressText.text = string.Empty;
         SetProgressBarVisibility(false);
         startGameGroup.SetActive(false);

         OnSizeDataReady();
      }

      /// <summary>
      /// Runs from Init and again whenever the size manager raises BundlesSizeDataReady. The totals
      /// are reset before the check, and the warning popup appears only when their sum is positive;
      /// otherwise the code moves straight on to DownloadAssetBundles.
      /// </summary>
      private void OnSizeDataReady()
      {
         isBundleDownloaded = true;

         totalAssetBundleSize = 0;
         totalVideoSize = 0;

         // Check first either player device is already up to date or not
         if (totalVideoSize + totalAssetBundleSize > 0)
         {
            ShowDownloadWarningPopup();
         }
         else
         {
            DownloadAssetBundles();
         }
      }

      /// <summary>
      /// On carrier or LAN connections, asks whether to download the formatted total size: yes
      /// starts the download and no restarts into "Loader". With no connection, the no-internet
      /// text goes through the failure handler, which also restarts.
      /// </summary>
      private void ShowDownloadWarningPopup()
      {
         switch (Application.internetReachability)
         {
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            case NetworkReachability.ReachableViaLocalAreaNetwork:
               CommonModalDialog dialog = HopeDialogHelper.ShowConfirmation(
                  "assetbundle/dialog/download-asset-bundle-title".Get(),
                  string.Format("assetbundle/dialog/download-asset-bundle-message".Get(), BytesToString(totalDownloadSize)),
                  (result) =>
                  {
                     if (result)
                     {
                        DownloadAssetBundles();
                     }
                     else
                     {
                        GameRestart.RestartGame("Loader", Configs.GameRestart.ExcludedObjectList);
                     }
                  }
               );
               dialog.SetYesButtonText("assetbundle/dialog/continue-button".Get());
               dialog.SetNoButtonText("assetbundle/dialog/postpone-button".Get());
               break;

            case NetworkReachability.NotReachable:
            default:
               string noInternetMessage = "common/no-internet-message".Get();
               OnFailedHandler(noInternetMessage);
               break;
         }
      }

      /// <summary>
      /// Keeps the screen awake until OnAllDownloadFinished restores the system setting. If there
      /// are bundle bytes, the progress bar is shown first and then the download starts. If bundles
      /// are not yet downloaded, the download starts without the bar. Otherwise the code skips
      /// ahead to the resource preload.
      /// </summary>
      private void DownloadAssetBundles()
      {
         Screen.sleepTimeout = SleepTimeout.NeverSleep;

         if (totalAssetBundleSize > 0)
         {
            ShowProgressBar(MonoSingleton<TAAssetBundleManager>.Instance.StartDownloadAssetBundle);
         }
         else if (!isBundleDownloaded)
         {
            MonoSingleton<TAAssetBundleManager>.Instance.StartDownloadAssetBundle();
         }
         else
         {
            OnAllBundleDownloadFinished();
         }
      }

      /// <summary>
      /// The manager reports both values, so the dialog's bundle total follows the manager's figure
      /// rather than the size check.
      /// </summary>
      private void OnAssetBundlesProgressChanged(long progress, long total)
      {
         downloadedAssetBundleSize = progress;
         totalAssetBundleSize = total;

         UpdateProgressBar();
      }

      private void OnAllBundleDownloadFinished()
      {
         StartPreloadRemoteResources();
      }

      /// <summary>
      /// Preloading is skipped when RemoteResourcesPreloader.IsLoaded is already set.
      /// </summary>
      private void StartPreloadRemoteResources()
      {
         if (!RemoteResourcesPreloader.IsLoaded)
         {
            ShowProgressBar(PreloadRemoteResources);
         }
         else
         {
            OnAllDownloadFinished();
         }
      }

      private void PreloadRemoteResources()
      {
         // The configured preload timeout, floored to whole seconds, is shown as the estimated
         // time.
         int estimatedDownloadTimeInSecond = Mathf.FloorToInt(Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.GameConfig.PreloadTimeout);
         SetTimeText(estimatedDownloadTimeInSecond);

         SetProgressText("assetbundle/dialog/download-additional-asset".Get());
         // Subscribed here and removed in OnAllPreloadResourcesDownloaded, so a later run does not
         // add a second handler.
         remoteResourcePreloader.DownloadFinish += OnEachResourceDownloaded;
         StartCoroutine(remoteResourcePreloader.PreloadRemoteResources(
            SetupPreloadResourcesBar,
            OnAllPreloadResourcesDownloaded
         ));
      }

      /// <summary>
      /// Uses the preloader's own counts rather than the argument. The bar's minimum is whatever
      /// was already downloaded at setup, and its maximum is the total count.
      /// </summary>
      private void SetupPreloadResourcesBar(int total)
      {
         SetProgressBarVisibility(true);
         progressBar.SetRangeValues(remoteResourcePreloader.Downloaded, remoteResourcePreloader.Total);
         progressBar.SetValue(remoteResourcePreloader.Downloaded);
      }

      /// <summary>
      /// Only successful downloads move the bar forward.
      /// </summary>
      private void OnEachResourceDownloaded(bool isSuccess)
      {
         if (isSuccess)
         {
            progressBar.SetValue(remoteResourcePreloader.Downloaded);
         }
      }

      private void OnAllPreloadResourcesDownloaded()
      {
         remoteResourcePreloader.DownloadFinish -= OnEachResourceDownloaded;

         OnAllDownloadFinished();
      }

      /// <summary>
      /// The start button is used only when something was downloaded, so the player confirms before
      /// moving on; with nothing downloaded the event is raised at once.
      /// </summary>
      private void OnAllDownloadFinished()
      {
         Screen.sleepTimeout = SleepTimeout.SystemSetting;

         if (totalDownloadSize > 0)
         {
            startGameButton.ButtonClicked += RaiseAllDownloadFinished;

            SetProgressBarVisibility(false);
            startGameGroup.SetActive(true);
         }
         else
         {
            RaiseAllDownloadFinished();
         }
      }

      /// <summary>
      /// Does nothing when no one has subscribed.
      /// </summary>
      private void RaiseAllDownloadFinished()
      {
         if (AllDownloadFinished == null)
         {
            return;
         }

         AllDownloadFinished();
      }

      private void SubscribeToAssetBundleManagerEvent()
      {
         MonoSingleton<TAAssetBundleManager>.Instance.TotalDownloadProgressChanged += OnAssetBundlesProgressChanged;
         MonoSingleton<TAAssetBundleManager>.Instance.AllBundlesDownloadFinished += OnAllBundleDownloadFinished;
         MonoSingleton<TAAssetBundleManager>.Instance.DownloadRetrying += OnDownloadRetrying;
         MonoSingleton<TAAssetBundleManager>.Instance.DownloadFailed += OnFailedHandler;
         MonoSingleton<TAAssetBundleManager>.Instance.SizeManager.BundlesSizeDataReady += OnSizeDataReady;
         MonoSingleton<TAAssetBundleManager>.Instance.SizeManager.BundlesSizeDataFailure += OnFailedHandler;
         MonoSingleton<TAAssetBundleManager>.Instance.DownloadEstimatedTimeHelper.EstimatedDownloadTimeUpdate += SetTimeText;
      }

      /// <summary>
      /// Skips the work when no manager instance exists, so closing does not need one.
      /// </summary>
      private void UnsubscribeToAssetBundleManagerEvent()
      {
         if (!MonoSingleton<TAAssetBundleManager>.HasInstance)
         {
            return;
         }

         MonoSingleton<TAAssetBundleManager>.Instance.TotalDownloadProgressChanged -= OnAssetBundlesProgressChanged;
         MonoSingleton<TAAssetBundleManager>.Instance.AllBundlesDownloadFinished -= OnAllBundleDownloadFinished;
         MonoSingleton<TAAssetBundleManager>.Instance.DownloadRetrying -= OnDownloadRetrying;
         MonoSingleton<TAAssetBundleManager>.Instance.DownloadFailed -= OnFailedHandler;
         MonoSingleton<TAAssetBundleManager>.Instance.SizeManager.BundlesSizeDataReady -= OnSizeDataReady;
         MonoSingleton<TAAssetBundleManager>.Instance.SizeManager.BundlesSizeDataFailure -= OnFailedHandler;
         MonoSingleton<TAAssetBundleManager>.Instance.DownloadEstimatedTimeHelper.EstimatedDownloadTimeUpdate -= SetTimeText;
      }

      /// <summary>
      /// If the bar is already active, the callback runs at once. Otherwise the title dialog hides
      /// its content first, and the bar is shown, refreshed and the callback run only in that
      /// completion callback.
      /// </summary>
      private void ShowProgressBar(Action callback)
      {
         // Already shown
         if (progressBar.gameObject.activeSelf)
         {
            callback?.Invoke();
         }
         else
         {
            titleDialog.HideContent(() =>
            {
               SetProgressBarVisibility(true);
               UpdateProgressBar();
               callback?.Invoke();
            });
         }
      }

      private void SetProgressText(string str)
      {
         progressText.text = str;
      }

      private void SetProgressBarVisibility(bool isVisible)
      {
         progressBar.gameObject.SetActive(isVisible);
         progressText.gameObject.SetActive(isVisible);
      }

      private void UpdateProgressBar()
      {
         SetProgress(downloadedAssetBundleSize + downloadedVideoSize, totalDownloadSize);
      }

      /// <summary>
      /// Example: 1536 of 3145728 bytes sets the range to 0–3145728 and the text to "1.5KB/3.0MB".
      /// </summary>
      private void SetProgress(long downloaded, long total)
      {
         progressBar.SetRangeValues(0f, total);
         progressBar.SetValue(downloaded);

         string assetBundleDownloadFormatted = BytesToString(downloaded);
         string assetBundleTotalFormatted = BytesToString(total);
         progressText.text = $"{assetBundleDownloadFormatted}/{assetBundleTotalFormatted}";
      }

      /// <summary>
      /// Only the Hours and Minutes parts are tested. 3700 s gives the over-an-hour text; 150 s has
      /// Minutes 2 and TotalMinutes 2.5, so it shows 3 after rounding up; 45 s gives the
      /// under-a-minute text.
      /// </summary>
      private void SetTimeText(int estimatedSecond)
      {
         TimeSpan estimatedTime = TimeSpan.FromSeconds(estimatedSecond);
         string timeString;
         if (estimatedTime.Hours > 0)
         {
            timeString = "assetbundle/dialog/estimated-time-more-than-hour".Get();
         }
         else if (estimatedTime.Minutes > 0)
         {
            var roundedUp = Mathf.CeilToInt((float)estimatedTime.TotalMinutes);
            timeString = string.Format("assetbundle/dialog/estimated-time-message".Get(), roundedUp);
         }
         else
         {
            timeString = "assetbundle/dialog/estimated-time-less-than-minute".Get();
         }

         timeText.text = timeString;
      }

      /// <summary>
      /// A null or empty error is replaced by the fatal download message. Closing the message
      /// always restarts into "Loader".
      /// </summary>
      private void OnFailedHandler(string error)
      {
         string errorMessage = error;
         if (string.IsNullOrEmpty(errorMessage))
         {
            errorMessage = "assetbundle/dialog/unable-to-download-message-fatal".Get();
         }
         HopeDialogHelper.ShowMessage(
            "common/misc/error".Get(),
            errorMessage,
            () =>
            {
               GameRestart.RestartGame("Loader", Configs.GameRestart.ExcludedObjectList);
            }
         );
      }

      private void OnDownloadRetrying(string error)
      {

      }

      /// <summary>
      /// Picks the unit from the base-1024 logarithm. Example: 1536 gives log 1.058, order 1,
      /// 1536/1024 = 1.5, so "1.5KB". Zero returns "0B" early, because the logarithm of zero is
      /// undefined. The largest long reaches order 6, the last entry ("EB").
      /// </summary>
      private string BytesToString(long bytes)
      {
         Debug.Assert(bytes >= 0, "bytes should not be minus");

         string[] sizes = {"B", "KB", "MB", "GB", "TB", "PB", "EB"};
         if (bytes == 0L)
         {
            return "0" + sizes[0];
         }
         int order = Convert.ToInt32(Math.Floor(Math.Log(bytes, 1024)));
         double num = Math.Round(bytes / Math.Pow(1024, order), 1);
         return (Math.Sign(bytes) * num).ToString("0.0") + sizes[order];
      }

      /// <summary>
      /// Asserts that no other instance is open, creates one through the dialog factory, shows it
      /// and records it as current.
      /// </summary>
      public static AssetBundleProgressDialog Show()
      {
         Debug.Assert(currentDialog == null, "open multi start screen should not happen");
         currentDialog = DialogManager.Instance.Factory.Create<AssetBundleProgressDialog>();
         DialogManager.Instance.ShowDialog(currentDialog);

         return currentDialog;
      }

      /// <summary>
      /// Returns false when there was no open dialog to close.
      /// </summary>
      public static bool CloseDialog()
      {
         bool isClosed = currentDialog != null;

         if (currentDialog != null)
         {
            currentDialog.Close();
         }

         return isClosed;
      }
   }
}
