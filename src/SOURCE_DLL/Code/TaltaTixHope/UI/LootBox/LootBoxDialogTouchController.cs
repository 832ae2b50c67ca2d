/*
 * Turns raw single-finger touches into swipe-left, swipe-right and tap events for the loot box
 * dialog. A touch's start is recorded on Began and judged on Ended. A touch that begins over a UI
 * object is dropped, unless that object is the one set through SetAllowTouchGameObject. Thresholds
 * are computed from the screen size once, in Awake.
 */
using TaltaTix.Utilities.Inspector;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TaltaTix.Hope.UI.LootBox
{
    public class LootBoxDialogTouchController : MonoBehaviour
    {
        public Action SwipedRight;
        public Action SwipedLeft;
        public Action Tapped;

        const int swipeSensitivePercentage = 2;
        const float touchAreaPandding = 0.25f;
        Vector2 startTouchPosition = Vector2.zero;

        bool isTouchedOnUI = false;

        float swipeSensitive;

        float paddingWidth;

        float paddingHeight;

        GameObject allowTouchGameObject;

        public void SetAllowTouchGameObject(GameObject go)
        {
            allowTouchGameObject = go;
        }

        void Awake()
        {
            // Screen.width * 2 / 100 uses integer division, so a width of 1080 gives 21 pixels.
            swipeSensitive = Screen.width * swipeSensitivePercentage / 100;
            paddingHeight = Screen.height * touchAreaPandding;
            // With a factor of 0.25, a 1080-wide screen gives a 270-pixel margin, so taps count
            // only in the middle half of each axis.
            paddingWidth = Screen.width * touchAreaPandding;
        }

        void OnEnable()
        {
            startTouchPosition = Vector2.zero;
            // Clears any touch state left over from before the component was disabled.
            isTouchedOnUI = false;
        }

        void Update()
        {
            TouchInput();
        }

        void TouchInput()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    SetStartTouchPosition(touch.position);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    SetEndTouchPosition(touch.position);
                }
            }
        }

        void SetStartTouchPosition(Vector2 startPosition)
        {
            startTouchPosition = startPosition;
            // A touch on ordinary UI sets isTouchedOnUI, and the matching Ended phase then
            // consumes it without raising anything.
            if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
            {
                if (CheckTouchObject())
                {
                    return;
                }
                isTouchedOnUI = true;
            }            
        }

        bool CheckTouchObject()
        {
            return allowTouchGameObject != null && allowTouchGameObject == EventSystem.current.currentSelectedGameObject;
        }

        void SetEndTouchPosition(Vector2 endPosition)
        {
            if (isTouchedOnUI)
            {
                isTouchedOnUI = false;
                return;
            }

            // Movement beyond the threshold on either axis counts as a swipe. The direction comes
            // only from x, so a mostly vertical drag still fires left or right.
            if (Mathf.Abs(endPosition.x - startTouchPosition.x) > swipeSensitive || Mathf.Abs(endPosition.y - startTouchPosition.y) > swipeSensitive)
            {
                //right
                if (endPosition.x > startTouchPosition.x)
                {
                    SwipedRight?.Invoke();
                }
                else
                {
                    SwipedLeft?.Invoke();
                }
            }
            else if (IsTapInArea(endPosition))
            {
                Tapped?.Invoke();
            }
        }

        bool IsTapInArea(Vector2 touchPosition)
        {
            if (touchPosition.y < paddingHeight || touchPosition.y > Screen.height - paddingHeight)
            {
                return false;
            }

            if (touchPosition.x < paddingWidth || touchPosition.x > Screen.width - paddingWidth)
            {
                return false;
            }

            return true;
        }
    }
}
