/*
 * Shows the player's visible achievements as a scrolling list whose rows are rented from a shared
 * pool only while the render controller needs them. On creation the dialog subscribes to the
 * achievements manager and builds the row list sorted with completed entries first, then rebuilds
 * it on every update until it closes. The render controller calls back into CreateAchievementItem
 * and RemoveAchievementItem as rows enter and leave its range, so the pool created in Awake must
 * exist before rows are rendered. Rows rendered before the first scroll fade in one after another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TaltaTix.Dialog;
using TaltaTix.Hope.AchievementsManagement;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Pooling;
using TaltaTix.Utilities;
using TaltaTix.Utilities.Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.Hope.UI.AchievementsManagement
{
    public class AchievementsDialog : BaseDialog
    {
        private const string itemPoolName = "achievement_item";

        [SerializeField, NotNull]
        private RectTransform itemsContainer = default;
        [SerializeField, NotNull]
        private AchievementsListItem achievementsListItemPrefab;
        [SerializeField, NotNull]
        private AchievementItemRenderController renderController;
        [SerializeField, NotNull]
        private ScrollRect scrollRect;
        [SerializeField]
        private PoolOptions poolOptions;

        /// <summary>
        /// Delay before the first row fades in; each later row waits fadeInInterval more, so with
        /// 0.25 and 0.25 the rows appear at 0.25s, 0.5s and 0.75s.
        /// </summary>
        [SerializeField]
        private float fadeInOffset = 0.25f;

        [SerializeField]
        private float fadeInInterval = 0.25f;
        [SerializeField]
        private float contentHeight = 127;

        /// <summary>
        /// Running delay for the next created row, reset to fadeInOffset on each rebuild.
        /// </summary>
        private float fadeInDelay;
        /// <summary>
        /// True from creation until the first scroll change; after that, newly rendered rows appear
        /// with no fade.
        /// </summary>
        private bool shouldDisplayTransition;
        
        private List<AchievementsListItem> items = new List<AchievementsListItem>();

        public override DialogLayer GetDialogLayer => DialogLayer.Normal;


        /// <summary>
        /// Rents a row parented to itemsContainer, fills it and, while transitions are on, staggers
        /// its fade-in by advancing fadeInDelay.
        /// </summary>
        public RectTransform CreateAchievementItem(PlayerAchievement data)
        {
            var poolObject = MonoSingleton<PoolManager>.Instance.RentObject(itemPoolName, itemsContainer);
            var achievementListItem = poolObject.GetComponent<AchievementsListItem>();
            achievementListItem.SetData(data);
            if (shouldDisplayTransition)
            {
                achievementListItem.FadeInWithDelay(fadeInDelay);
                fadeInDelay += fadeInInterval;
            }
            return achievementListItem.GetComponent<RectTransform>();
        }

        public void RemoveAchievementItem(RectTransform achievementListItem)
        {
            MonoSingleton<PoolManager>.Instance.ReturnObject(achievementListItem.GetComponent<PoolObject>());
        }

        protected override void OnCreated()
        {
            base.OnCreated();
            MonoSingleton<AchievementsManager>.Instance.VisibleAchievementsUpdated += OnAchievementsChanged;
            shouldDisplayTransition = true;

            InitOrUpdateItems();
        }
        
        protected override void OnClosed()
        {
            base.OnClosed();
            MonoSingleton<AchievementsManager>.Instance.VisibleAchievementsUpdated -= OnAchievementsChanged;
        }
        
        private void InitOrUpdateItems()
        {
            // Clearing first lets this one method serve both the first build and every later
            // update without duplicating rows.
            renderController.Clear();
            
            var data = MonoSingleton<AchievementsManager>.Instance.VisibleAchievements.ToList();
            data.Sort(SortingCompare);
            fadeInDelay = fadeInOffset;
            foreach(PlayerAchievement achievement in data)
            {
                // Every row gets the same fixed height; the row's item is only created when the
                // controller renders it.
                renderController.AddRowInfo(contentHeight, new AchievementItemRenderPayload(achievement));
            }
            
            renderController.InitContentSizeAndPosition();
        }

        private int SortingCompare(PlayerAchievement item1, PlayerAchievement item2)
        {
            return GetSortingValue(item1) - GetSortingValue(item2);
        }

        /// <summary>
        /// Completed achievements keep their slot number while the others are shifted past
        /// HighestSlotNo, so completed ones sort first: with HighestSlotNo 10, a completed slot 3
        /// gives 3 and an incomplete slot 2 gives 12.
        /// </summary>
        private int GetSortingValue(PlayerAchievement achievement)
        {
            var maxValueSpaceToPreventOnCompletedAndReadyToClaimInterfering = MonoSingleton<AchievementsManager>.Instance.HighestSlotNo;
            var achievementSlotNumber = achievement.GetAchievementGameData().SlotNo;
            return achievement.IsCompleted() ? achievementSlotNumber : maxValueSpaceToPreventOnCompletedAndReadyToClaimInterfering + achievementSlotNumber;
        }

        private void OnAchievementsChanged()
        {
            InitOrUpdateItems();
        }

        private void Awake()
        {
            scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
            MonoSingleton<PoolManager>.Instance.CreatePoolIfNotExists(itemPoolName, achievementsListItemPrefab, poolOptions);
        }

        private void OnScrollRectValueChanged(Vector2 vector)
        {
            shouldDisplayTransition = false;
        }

        private void OnDestroy()
        {
            // The pool is only destroyed when a PoolManager instance exists, and the listener is
            // only removed while the ScrollRect still exists.
            if (MonoSingleton<PoolManager>.HasInstance)
            {
                MonoSingleton<PoolManager>.Instance.DestroyPool(itemPoolName);
            }

            if (scrollRect != null)
            {
                scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
            }
        }
    }
}
