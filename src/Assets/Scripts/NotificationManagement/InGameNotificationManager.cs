/*
 * Shows in-game notifications one at a time, taken from a priority queue, and releases scheduled
 * ones when their time arrives. Callers either enqueue data for immediate display or schedule it.
 * Scheduled data is sorted by ScheduleTime, and a countdown timer, advanced from Update, repeats
 * the due check when the earliest time is reached. A single coroutine dequeues one item,
 * instantiates the prefab registered for its type under the canvas, and waits for that item's
 * DisplayExpired event before showing the next. Init must run before any other call because it
 * creates the queue and the list and hooks up the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Backend;
using TaltaTix.Hope.UI.NotificationManagement;
using TaltaTix.UI;
using TaltaTix.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.NotificationManagement
{
    public class InGameNotificationManager : MonoSingleton<InGameNotificationManager>
    {
        /// <summary>
        /// An inspector pairing of a notification type with the prefab used to show it; the first
        /// entry with a matching type is used.
        /// </summary>
        [Serializable]
        public struct InGameNotificationItemPrefab
        {
            public InGameNotificationType Type;
            public BaseInGameNotificationItem Item;
        }

        [SerializeField]
        private RectTransform notificationCanvas;

        [SerializeField]
        private GameObject blockUIInputObject;

        [SerializeField]
        private InGameNotificationItemPrefab[] inGameNotificationItemPrefabs;

        /// <summary>
        /// The priority is the InGameNotificationPriority cast to int; the order in which items
        /// come out follows PriorityQueue's ordering of those ints.
        /// </summary>
        private PriorityQueue<BaseInGameNotificationData, int> notificationInQueue;
        private bool hideAllNotifications;
        /// <summary>
        /// Set when an item is dequeued and cleared by the expiry handler; the display coroutine
        /// waits on it.
        /// </summary>
        private bool isDisplayingNotification;
        /// <summary>
        /// Non-null while the display coroutine runs; ShowNotificationInQueue checks it so that it
        /// never starts a second loop.
        /// </summary>
        private Coroutine displayRoutine;
        private CountdownTimer notificationTimer = new CountdownTimer();
        /// <summary>
        /// Holds pending data that is not yet due. It is re-sorted by ScheduleTime whenever the due
        /// check runs with more than one item.
        /// </summary>
        private List<BaseInGameNotificationData> scheduledNotifications;

        public BaseInGameNotificationItem CurrentDisplayingItem { get; private set; }

        public bool HasNotificationInQueue { get { return notificationInQueue.Count != 0; } }

        public void Init()
        {
            this.scheduledNotifications = new List<BaseInGameNotificationData>();
            this.notificationInQueue = new PriorityQueue<BaseInGameNotificationData, int>();
            this.hideAllNotifications = false;
            // The timer calls back into UpdateScheduleNotificationTimer, so each expiry releases
            // the due items and arms the timer for the next one.
            this.notificationTimer.TimerFinished += UpdateScheduleNotificationTimer;
        }

        public void EnqueueNotification(BaseInGameNotificationData notificationData)
        {
            // Data is queued even while notifications are hidden; HideAllNotifications(false)
            // shows it later.
            notificationInQueue.Enqueue(notificationData, (int)notificationData.Priority);
            if (!this.hideAllNotifications)
            {
                ShowNotificationInQueue();
            }
        }

        public void ScheduleNotification(BaseInGameNotificationData notificationData)
        {
            this.scheduledNotifications.Add(notificationData);
            // The due check runs at once, so an item whose time has already passed is enqueued
            // during this call.
            this.UpdateScheduleNotificationTimer();
        }

        public void ScheduleNotification(List<BaseInGameNotificationData> notificationList)
        {
            this.scheduledNotifications.AddRange(notificationList);
            this.UpdateScheduleNotificationTimer();
        }

        public void CancelScheduleNotificationByType(InGameNotificationType type)
        {
            // Removes every pending item of that type and then re-arms the timer for whatever
            // remains.
            this.scheduledNotifications.RemoveAll(o => o.Type == type);
            this.UpdateScheduleNotificationTimer();
        }

        public void BlockUIInput(bool blocked)
        {
            this.blockUIInputObject.SetActive(blocked);
        }

        public void HideAllNotifications(bool hide)
        {
            // Hiding only stops the loop from taking the next item; the item on screen stays until
            // it expires.
            this.hideAllNotifications = hide;
            if (!hide)
            {
                ShowNotificationInQueue();
            }
        }

        public override void Awake()
        {
            base.Awake();

            Debug.Assert(this.notificationCanvas != null, "Notification Canvas cannot be null");
        }

        private void UpdateScheduleNotificationTimer()
        {
            // The timer is stopped first so the countdown is re-armed for the current earliest
            // item and not left on an old target.
            this.notificationTimer.Stop();

            this.EnqueueScheduleNotification();

            if (this.scheduledNotifications.Count == 0)
            {
                return;
            }

            // After EnqueueScheduleNotification, the list is sorted and holds only future items,
            // so the first one is the next to become due.
            var time = this.scheduledNotifications.First().ScheduleTime;
            Debug.Assert(time != DateTime.MinValue, "Schedule time not set properly for in-game schedule notification!");

            this.notificationTimer.StartCountdown(time);
        }

        private void EnqueueScheduleNotification()
        {
            if (this.scheduledNotifications.Count > 1)
            {
                // Sorting makes the due items a prefix of the list, so the loop below can stop at
                // the first future one.
                this.scheduledNotifications = this.scheduledNotifications.OrderBy(o => o.ScheduleTime).ToList();
            }

            int numberOfScheduledNotificationsToBeEnqueued = 0;
            // Due times are compared against the server's clock.
            DateTime curTime = MonoSingleton<BackendService>.Instance.ServerDateTime;
            for (int i = 0; i < this.scheduledNotifications.Count; i++)
            {
                if (this.scheduledNotifications[i].ScheduleTime <= curTime)
                {
                    this.EnqueueNotification(this.scheduledNotifications[i]);
                    numberOfScheduledNotificationsToBeEnqueued++;
                }
                else
                {
                    break;
                }
            }

            // For example, with items due 5 and 1 minutes ago and one due in 4 minutes, the loop
            // enqueues two items, breaks on the third, and RemoveRange(0, 2) leaves only the
            // future item.
            this.scheduledNotifications.RemoveRange(0, numberOfScheduledNotificationsToBeEnqueued);
        }

        private void ShowNotificationInQueue()
        {
            // Starts the display loop only when none is running and something is waiting.
            if (displayRoutine == null && notificationInQueue.Count != 0)
            {
                displayRoutine = StartCoroutine(DisplayNotification());
            }
        }

        private IEnumerator DisplayNotification()
        {
            // The hide flag is checked before each item, so hiding in the middle of a sequence
            // ends the loop once the current item expires.
            while (notificationInQueue.Count > 0 && !hideAllNotifications)
            {
                isDisplayingNotification = true;
                BaseInGameNotificationData data = notificationInQueue.Dequeue();
                CurrentDisplayingItem = CreateNotficationItem(data);

                // Resumes once OnNotificationExpired clears the flag for the item just created.
                yield return new WaitUntil(() => !isDisplayingNotification);
            }

            // Clearing the handle lets the next ShowNotificationInQueue call start a new loop.
            displayRoutine = null;
        }

        private BaseInGameNotificationItem CreateNotficationItem(BaseInGameNotificationData data)
        {
            BaseInGameNotificationItem notifPrefab = GetNotificationItemPrefab(data.Type);
            BaseInGameNotificationItem item = Instantiate(notifPrefab, notificationCanvas);
            item.name = data.Type.ToString();
            // Made the first child of the canvas, so it is drawn before, and thus under, the
            // canvas's other children.
            item.transform.SetAsFirstSibling();
            // Subscribed before StartDisplay so that an expiry raised during display is not
            // missed.
            item.DisplayExpired += OnNotificationExpired;

            // Each case casts both the item and the data to the concrete classes for that type; a
            // prefab or data object of another class throws InvalidCastException. A type without a
            // case is displayed without Init.
            switch (data.Type)
            {
                case InGameNotificationType.Quest:
                    ((QuestInGameNotificationItem)item).Init((QuestInGameNotificationData)data);
                    break;
                case InGameNotificationType.Clan:
                    ((ClanInGameNotificationItem)item).Init((ClanInGameNotificationData)data);
                    break;
                case InGameNotificationType.Achievement:
                    ((AchievementInGameNotificationItem)item).Init((AchievementInGameNotificationData)data);
                    break;
                case InGameNotificationType.Tournament:
                    ((TournamentInGameNotificationItem)item).Init((TournamentInGameNotificationData)data);
                    break;
            }

            item.StartDisplay();

            return item;
        }

        private BaseInGameNotificationItem GetNotificationItemPrefab(InGameNotificationType type)
        {
            Debug.Assert(inGameNotificationItemPrefabs != null, "Notification item cannot be null");

            foreach (InGameNotificationItemPrefab itemPrefab in this.inGameNotificationItemPrefabs)
            {
                if (itemPrefab.Type == type)
                {
                    return itemPrefab.Item;
                }
            }

            // When no entry matches, this asserts and returns null.
            Debug.Assert(false, "Cannot find notitfication of type : " + type.ToString());
            return null;
        }

        /// <summary>
        /// Clearing the flag lets the waiting coroutine move on to the next queued item.
        /// </summary>
        private void OnNotificationExpired(BaseInGameNotificationItem notificationItem)
        {
            isDisplayingNotification = false;

            Destroy(notificationItem.gameObject);
            CurrentDisplayingItem = null;
        }

        private void Update()
        {
            // The countdown advances only while this component receives Update calls.
            notificationTimer.UpdateTimer();
        }
    }
}
