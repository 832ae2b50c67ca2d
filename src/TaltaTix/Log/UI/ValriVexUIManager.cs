/*
 * Drives the in-game log viewer: it listens to every message Unity logs, turns each into a pooled
 * list row and keeps the row count within the pool size. Unity's threaded log callback only queues
 * messages under a lock; Update drains the queue on the main thread and builds the rows there.
 * Rows are keyed by a local running id, separate from the ids ValriVex assigns, and minId marks
 * the oldest row to evict. Toggles set level filters and auto-scroll, and buttons open the list,
 * show one message, open settings or mail the text stored by ValriVex.
 */
using System;
using System.Collections.Generic;
using TaltaTix.Email;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using TaltaTix.Pooling;

namespace TaltaTix.Log.UI
{
    public class ValriVexUIManager : MonoBehaviour
    {
        //components
        [SerializeField] private ValriVexUIItem loggerItem;
        /// <summary>
        /// Rows cycle through these colours; at least one is needed, as an empty list makes the
        /// modulo in GetBackgroundColor divide by zero.
        /// </summary>
        [SerializeField] private List<Color> logItemsBackgroundColor = new List<Color>();

        [SerializeField] private ScrollRect allLogsScrollRect;
        [SerializeField] private VerticalLayoutGroup allLogsContent;
        [SerializeField] private Toggle autoScrollToggle;

        [SerializeField] private Text singleLogText;
        [SerializeField] private ScrollRect singleLogScrollRect;

        [SerializeField] private Button mailLogButton;
        [SerializeField] private EmailSenderConfig emailSenderConfig;

        [SerializeField] private Button settingsButton;
        [SerializeField] private ValriVexUISettingsPanel loggerSettingsWindow;
        [SerializeField] private Toggle infoFilterToggle;
        [SerializeField] private Toggle warningFilterToggle;
        [SerializeField] private Toggle errorFilterToggle;
        [SerializeField] private Button closeButton;
        [SerializeField] private GameObject logsContainer;

        [SerializeField] private ScrollRect logButtonContainer;
        [SerializeField] private Button logButton;

        [SerializeField]
        private Sprite verboseSprite;
        [SerializeField]
        private Sprite infoSprite;
        [SerializeField]
        private Sprite warningSprite;
        [SerializeField]
        private Sprite errorSprite;

        //  const
        private const string poolName = "logger ui";

        //states
        private bool isAutoScroll= false;
        /// <summary>
        /// Index of the colour last used; it is advanced before use, so with two colours the first
        /// row gets index 1.
        /// </summary>
        private int colorIndex = 0;
        private bool isAllowInfo = false;
        private bool isAllowWarning = false;
        private bool isAllowError = false;

        /// <summary>
        /// Rows on screen keyed by local id; eviction starts from the lowest id, tracked by minId,
        /// while idCounter is the id of the next row.
        /// </summary>
        private Dictionary<int, ValriVexUIItem> logs = new Dictionary<int, ValriVexUIItem>();
        private int idCounter = 0;
        private int minId = 0;

        private static ValriVexUIManager instance;

        private Dictionary<LogLevel, Sprite> spritesLevel;

        /// <summary>
        /// Filled from any thread by the Unity log callback and drained in Update; every access
        /// goes through syncObject.
        /// </summary>
        private readonly Queue<LogMessage> messageQueue = new Queue<LogMessage>();
        private readonly object syncObject = new object();

        private void Awake()
        {
            // Only the first manager survives and persists across scene loads; a duplicate
            // destroys itself and returns before subscribing to events or creating the pool.
            if (instance == null)
            {
                instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
                return;
            }

            spritesLevel= new Dictionary<LogLevel, Sprite>
            {
                {LogLevel.Verbose, verboseSprite },
                {LogLevel.Info, infoSprite },
                {LogLevel.Warning, warningSprite },
                {LogLevel.Error, errorSprite }
            };
            ValriVexUISettingsModel.Create();
            ValriVex.LogCleared += OnLogCleared;
            ValriVex.MaximumLogCountChanged += OnMaximumLogCountChanged;
            Application.logMessageReceivedThreaded += OnLogMessageReceivedThreaded;

            // Pool size follows ValriVex's maximum log count as read now, with a quarter created
            // up front (255 gives 63 by integer division); later changes arrive through
            // MaximumLogCountChanged.
            MonoSingleton<PoolManager>.Instance.CreatePool(poolName, loggerItem,
                new PoolOptions
                {
                    AutoActivate = true,
                    GrowStrategy = GrowStrategy.Double,
                    MaximumSize = ValriVex.GetMaximumLogCount(),
                    InitialSize = ValriVex.GetMaximumLogCount()/4,
                    ForceReturn = false,
                    PooledExpiration = 60,
                    RentingExpiration = 3600,
                    WorldPositionStays = false
                });
        }

        void Start()
        {
            autoScrollToggle.onValueChanged.AddListener(OnAutoScrollToggleChanged);
            // Adding a listener does not report the toggle's current value, so it is applied
            // directly; the filter flags are likewise read before their listeners are added.
            OnAutoScrollToggleChanged(autoScrollToggle.isOn);
            mailLogButton.onClick.AddListener(OnMailLogButtonClicked);
            settingsButton.onClick.AddListener(OnSettingsButtonClicked);
            isAllowInfo = infoFilterToggle.isOn;
            infoFilterToggle.onValueChanged.AddListener(onInfoFilterToggleChanged);
            isAllowWarning = warningFilterToggle.isOn;
            warningFilterToggle.onValueChanged.AddListener(onWarningFilterToggleChanged);
            isAllowError = errorFilterToggle.isOn;
            errorFilterToggle.onValueChanged.AddListener(onErrorFilterToggleChanged);
            closeButton.onClick.AddListener(OnCloseButtonClicked);
            logButton.onClick.AddListener(OnLogButtonClicked);
        }

        private void OnDestroy()
        {
            // The events are static, so without unsubscribing they would keep calling into this
            // destroyed object.
            ValriVex.LogCleared -= OnLogCleared;
            ValriVex.MaximumLogCountChanged -= OnMaximumLogCountChanged;
            Application.logMessageReceivedThreaded -= OnLogMessageReceivedThreaded;
        }

        // Delete content object in Debug Window
        private void Delete(int id, bool isRemoveFromDict)
        {
            if (logs.ContainsKey(id))
            {
                MonoSingleton<PoolManager>.Instance.ReturnObject(logs[id]);
                if (isRemoveFromDict)
                {
                    logs.Remove(id);
                }
            }
        }

        private Color GetBackgroundColor()
        {
            colorIndex = (colorIndex + 1) % logItemsBackgroundColor.Count;
            return logItemsBackgroundColor[colorIndex];
        }

        // Event Handling
        private void OnLogCleared()
        {
            // Rows go back to the pool without removing their keys, since changing the dictionary
            // while enumerating it would throw; the dictionary is cleared afterwards and both
            // counters restart at 0.
            foreach (var id in logs.Keys)
            {
                Delete(id, false);
            }
            logs.Clear();
            minId = 0;
            idCounter = 0;
        }

        private void OnLogAdded(int id, LogLevel level, string message)
        {
            // When the pool can rent nothing more, the oldest row is returned first; if the pool
            // is full at 255 rows, the row for id 255 evicts id 0 and minId becomes 1.
            if (!MonoSingleton<PoolManager>.Instance.CanRent(poolName))
            {
                Delete(minId, true);
                ++minId;
            }

            ValriVexUIItem loggerItemTemp = MonoSingleton<PoolManager>.Instance.RentObject(poolName, allLogsContent.transform) as ValriVexUIItem;
            Debug.Assert(loggerItemTemp != null, "PoolManager can't return item!");
            // The row is configured and filtered at once, so it appears already matching the
            // current filters.
            loggerItemTemp.SetInfo(message, GetBackgroundColor(), level, spritesLevel[level]);
            loggerItemTemp.LogItemClicked += OnLogItemClicked;
            loggerItemTemp.SetAllowLogLevel(isAllowInfo, isAllowWarning, isAllowError);

            logs.Add(id, loggerItemTemp);

            if (isAutoScroll)
            {
                AutoScroll();
            }
        }

        private void OnLogMessageReceivedThreaded(string logString, string stackTrace, LogType type)
        {
            LogLevel level = LogLevel.Info;
            // Assert, Error and Exception all map to Error; nothing arriving by this path is
            // Verbose.
            switch (type)
            {
                case LogType.Assert:
                    level = LogLevel.Error;
                    break;
                case LogType.Error:
                    level = LogLevel.Error;
                    break;
                case LogType.Warning:
                    level = LogLevel.Warning;
                    break;
                case LogType.Log:
                    level = LogLevel.Info;
                    break;
                case LogType.Exception:
                    level = LogLevel.Error;
                    break;
                default:
                    Debug.Assert(false, "Invalid log type!");
                    break;
            }

            var message = logString + Environment.NewLine + stackTrace;

            lock (syncObject)
            {
                messageQueue.Enqueue(new LogMessage { Level = level, Message = message });
            }

        }

        private void Update()
        {
            // The lock is held while rows are built; C# locks are reentrant, so a message queued
            // on the main thread during the drain does not block and is picked up by the same
            // loop.
            lock (syncObject)
            {
                while (messageQueue.Count > 0)
                {
                    LogMessage lm = messageQueue.Dequeue();
                    // Ids come from the local counter, so they restart only when the log is
                    // cleared.
                    OnLogAdded(idCounter, lm.Level, lm.Message);
                    ++idCounter;
                }
            }
        }

        private struct LogMessage
        {
            public LogLevel Level;
            public string Message;
        }
        

        private void OnMaximumLogCountChanged(int count)
        {
            MonoSingleton<PoolManager>.Instance.ResizePool(poolName, count);
        }

        //utilities
        private void AutoScroll()
        {
            if (allLogsScrollRect.gameObject.activeInHierarchy)
            {
                // 0 is the bottom of the scroll range, where the newest rows are; skipped while
                // the list is hidden and applied again when it is opened.
                allLogsScrollRect.verticalNormalizedPosition = 0;
            }
        }

        private void OnAutoScrollToggleChanged(bool isOn)
        {
            isAutoScroll = isOn;
        }

        private void OnLogItemClicked(string message)
        {
            // 1 scrolls the detail view back to the top for the newly shown message.
            singleLogScrollRect.verticalNormalizedPosition = 1;
            singleLogText.text = message;
        }

        private void OnMailLogButtonClicked()
        {
            if (emailSenderConfig == null)
            {
                return;
            }

            // Mails the history stored by ValriVex, not the rows shown here, which also include
            // Unity messages logged outside ValriVex.
            ValriVex.SendMail(emailSenderConfig,
                "Sent from logger",
                ValriVexUISettingsModel.GetMailAddress());
        }

        private void OnSettingsButtonClicked()
        {
            loggerSettingsWindow.Open();
        }

        private void onInfoFilterToggleChanged(bool isOn)
        {
            isAllowInfo = isOn;
            RefreshLogItemLevel();
        }

        private void onWarningFilterToggleChanged(bool isOn)
        {
            isAllowWarning = isOn;
            RefreshLogItemLevel();
        }

        private void onErrorFilterToggleChanged(bool isOn)
        {
            isAllowError = isOn;
            RefreshLogItemLevel();
        }

        private void OnLogButtonClicked()
        {
            logsContainer.SetActive(true);
            logButtonContainer.gameObject.SetActive(false);
            if (isAutoScroll)
            {
                AutoScroll();
            }
        }

        private void OnCloseButtonClicked()
        {
            logsContainer.SetActive(false);
            logButtonContainer.gameObject.SetActive(true);
        }

        private void RefreshLogItemLevel()
        {
            // Each filter change re-evaluates every existing row.
            foreach (var item in logs)
            {
                item.Value.SetAllowLogLevel(isAllowInfo, isAllowWarning, isAllowError);
            }
        }
    }
}
