/*
 * Drives the scrolling strip of rank icons and decides which rank is selected. Init pads the
 * layout and creates one icon per rank in Rank order. A click, the end of a drag and the rank-up
 * transition each start a coroutine in moveToTargetRoutine, stopping any running one first. That
 * coroutine moves rankIconContainer toward targetRankItem each frame until it is within
 * minDistance. SelectRank then snaps the container, stops the scroll and raises
 * SelectedRankChanged, which the icons and the dialog listen to. After a drag, the target is the
 * icon nearest the offset, chosen once the scroll velocity falls below lowestVelocityReference.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TaltaTix.Hope.UserAuthentication;
using TaltaTix.Hope.PlayerManagement;
using TaltaTix.UserAuthentication;
using TaltaTix.Utilities;

namespace TaltaTix.Hope.UI.Rank
{
    public class PVPRankIconPanel : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Init uses this as the container's minimum x anchor, together with a zero pivot;
        /// positions are then targeted by negating an item's x.
        /// </summary>
        private const float minAnchorX = 0.5f;

        public System.Action<PVPRank> SelectedRankChanged;

        [SerializeField]
        private RectTransform rankIconPanel;

        [SerializeField]
        private RectTransform rankIconContainer;

        [SerializeField]
        private PVPRankIconItem pvpRankInfoItemPrefab;

        [SerializeField]
        private HorizontalLayoutGroup rankIconLayoutGroup;

        [SerializeField]
        private ScrollRect rankIconScrollRect;

        [SerializeField]
        private float
            lowestVelocityReference;

        [SerializeField]
        private float moveToNearestMaxDelta;

        [SerializeField]
        private float moveToTargetMaxDelta;

        [SerializeField]
        private float maxScrollRectRangeNormalizedValue;

        [SerializeField]
        private float minDistance;

        [SerializeField]
        private float nextRankDuration;
        /// <summary>
        /// True from the end of a drag until the next drag starts; only then does the scroll
        /// listener cut velocity at the ends of the range.
        /// </summary>
        private bool isEndDrag;

        /// <summary>
        /// The icon the running move is heading to; null means no target, and it is cleared on drag
        /// start and by SelectRank.
        /// </summary>
        private PVPRankIconItem targetRankItem;

        /// <summary>
        /// Only one move coroutine runs at a time, because every starter stops the previous one
        /// first.
        /// </summary>
        private Coroutine moveToTargetRoutine;

        private PVPRankIconItem selectedRankItem;

        /// <summary>
        /// The set keeps no Rank order, so lookups here search it by rank with LINQ.
        /// </summary>
        private HashSet<PVPRankIconItem> rankItems = new HashSet<PVPRankIconItem>();

        private PVPRankInfoDialog rankDialog;

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (moveToTargetRoutine != null)
            {
                StopCoroutine(moveToTargetRoutine);
                moveToTargetRoutine = null;
            }

            isEndDrag = false;

            // Clearing the target makes the post-drag move pick the nearest icon instead of an
            // earlier clicked one.
            targetRankItem = null;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (moveToTargetRoutine != null)
            {
                StopCoroutine(moveToTargetRoutine);
                moveToTargetRoutine = null;
            }
            // The drag variant first waits for the fling to slow, then glides at
            // moveToNearestMaxDelta.
            moveToTargetRoutine = StartCoroutine(MoveToTargetRoutine(true));
            isEndDrag = true;
        }

        /// <summary>
        /// Must run before any selection call, since it creates the icons that the selection
        /// methods search.
        /// </summary>
        public void Init(PVPRankInfoDialog dialog)
        {
            rankDialog = dialog;
            rankIconScrollRect.onValueChanged.AddListener(OnRankIconScrollRectValueChanged);
            rankIconContainer.pivot = Vector2.zero;
            rankIconContainer.anchorMin = new Vector2(minAnchorX, 0f);
            
            InitIconRankLayoutGroup();

            CreateRankItems();
        }

        /// <summary>
        /// Glows the player's own rank, then waits until the end of the frame so layout can place
        /// the icons before their positions are read. After that it snaps to the rank and reports
        /// it through callback.
        /// </summary>
        public IEnumerator SelectPlayerCurrentRanking(PVPRank currentRank, System.Action<PVPRank> callback)
        {
            // First throws if no icon has this Rank.
            selectedRankItem = rankItems.Where(x => x.PVPRankData.Rank == currentRank.Rank).First();
            selectedRankItem.SelectCurrentRanking();
            yield return new WaitForEndOfFrame();

            SelectRank(selectedRankItem);

            callback?.Invoke(currentRank);
        }

        public void StartRankUpTransition(PVPRank currentRank)
        {
            // The glow is taken off the pre-battle rank; MoveToNextRankRoutine adds it to the new
            // rank once it arrives.
            selectedRankItem.UnselectCurrentRanking();

            // This lookup compares PVPRank objects, whereas the others compare Rank numbers.
            var rankIconItem = rankItems.Where(x => x.PVPRankData == currentRank).First();
            targetRankItem = rankIconItem;

            if (moveToTargetRoutine != null)
            {
                StopCoroutine(moveToTargetRoutine);
                moveToTargetRoutine = null;
            }
            moveToTargetRoutine = StartCoroutine(MoveToNextRankRoutine(rankIconItem.SelectCurrentRanking));
        }

        private void CreateRankItems()
        {
            foreach(var pvpRank in Singleton<GameAuthentication<PlayerData, GameData>>.Instance.GameData.PvpRanks.OrderBy(x => x.Rank))
            {
                var rankIconItem = Instantiate(pvpRankInfoItemPrefab, rankIconContainer);
                rankIconItem.Init(pvpRank, this);
                rankIconItem.Selected += OnRankIconClicked;
                
                rankItems.Add(rankIconItem);
            }
        }

        private void OnRankIconClicked(PVPRankIconItem item)
        {
            targetRankItem = item;

            if (moveToTargetRoutine != null)
            {
                StopCoroutine(moveToTargetRoutine);
                moveToTargetRoutine = null;
            }
            moveToTargetRoutine = StartCoroutine(MoveToTargetRoutine(false));
        }

        private IEnumerator MoveToTargetRoutine(bool isDrag)
        {
            // WaitUntil calls the update every frame, so the container moves at most maxDelta per
            // frame until the update reports arrival.
            yield return new WaitUntil(() => UpdateRankIconContentPosition(isDrag ? moveToNearestMaxDelta : moveToTargetMaxDelta, isDrag));
        }

        private IEnumerator MoveToNextRankRoutine(System.Action callback)
        {
            // The move waits for the dialog to be open and then nextRankDuration seconds.
            yield return new WaitUntil(() => rankDialog.IsOpened);

            yield return new WaitForSeconds(nextRankDuration);

            yield return new WaitUntil(() => UpdateRankIconContentPosition(moveToTargetMaxDelta, false));

            callback?.Invoke();

            // Clearing the rank-up data makes the dialog select the plain current rank the next
            // time it runs its selection.
            PlayerManager.Instance.CurrentPlayer.SetRankUpData(null);
        }

        /// <summary>
        /// Returns true only on arrival. Example: container at x -100 and target item at x 400 give
        /// a goal of -400; with maxDelta 50 the first step reaches -150, and stepping repeats until
        /// within minDistance.
        /// </summary>
        private bool UpdateRankIconContentPosition(float maxDelta, bool isDrag)
        {
            if (isDrag)
            {
                // During a fling it returns false without moving, so the inertia can finish first.
                if (Mathf.Abs(rankIconScrollRect.velocity.x) > lowestVelocityReference)
                {
                    return false;
                }

                if (targetRankItem == null)
                {
                    SelectNearestRank();
                }
            }

            if (targetRankItem == null)
            {
                return false;
            }

            var targetAnchoredPosition = -targetRankItem.Rect.anchoredPosition.x;
            var distance = targetAnchoredPosition - rankIconContainer.anchoredPosition.x;

            // MoveTowards never overshoots the goal, so the remaining distance only shrinks.
            rankIconContainer.anchoredPosition = new Vector2(Mathf.MoveTowards(rankIconContainer.anchoredPosition.x, targetAnchoredPosition, maxDelta), rankIconContainer.anchoredPosition.y);

            distance = targetAnchoredPosition - rankIconContainer.anchoredPosition.x;

            var isCompleted = Mathf.Abs(distance) < minDistance;
            if (isCompleted)
            {
                SelectRank(targetRankItem);
            }

            return isCompleted;
        }

        private void SelectRank(PVPRankIconItem item)
        {
            selectedRankItem = item;
            // Snaps exactly onto the item and stops inertia so the ScrollRect does not carry it
            // on.
            rankIconContainer.anchoredPosition = new Vector2(-item.Rect.anchoredPosition.x, rankIconContainer.anchoredPosition.y);
            rankIconScrollRect.StopMovement();

            targetRankItem = null;

            SelectedRankChanged?.Invoke(selectedRankItem.PVPRankData);
        }

        private void OnRankIconScrollRectValueChanged(Vector2 value)
        {
            // After a drag, inertia is cut at either end of the range: at or above
            // maxScrollRectRangeNormalizedValue, or at about zero.
            if (value.x >= maxScrollRectRangeNormalizedValue && isEndDrag)
            {
                rankIconScrollRect.velocity = Vector2.zero;
            }
            else if (value.x < Mathf.Epsilon && isEndDrag)
            {
                rankIconScrollRect.velocity = Vector2.zero;
            }
        }

        private void InitIconRankLayoutGroup()
        {
            // Padding on each side is half the panel width minus half an item width; a panel of
            // 1000 and an item of 200 give 400.
            var padding = (int)(rankIconPanel.rect.width / 2 - pvpRankInfoItemPrefab.GetComponent<RectTransform>().rect.width / 2);
            rankIconLayoutGroup.padding.left = padding;
            rankIconLayoutGroup.padding.right = padding;
        }

        private void SelectNearestRank()
        {
            // The starting best distance is the container offset itself, so only icons closer than
            // that can become the target. If none is, targetRankItem stays null and the drag
            // update tries again on the next frame.
            var lastDist = -rankIconContainer.anchoredPosition.x;

            foreach(var rankItem in rankItems)
            {
                var dist = Mathf.Abs(-rankIconContainer.anchoredPosition.x - rankItem.Rect.anchoredPosition.x);
                if (dist < lastDist)
                {
                    lastDist = dist;
                    targetRankItem = rankItem;
                }
            }
        }
        
        /// <summary>
        /// Removes the listener and stops the move coroutine, so nothing moves the strip after
        /// destruction.
        /// </summary>
        private void OnDestroy()
        {
            if (rankIconScrollRect != null)
            {
                rankIconScrollRect.onValueChanged.RemoveListener(OnRankIconScrollRectValueChanged);
            }

            if (moveToTargetRoutine != null)
            {
                StopCoroutine(moveToTargetRoutine);
                moveToTargetRoutine = null;
            }
        }
    }
}
