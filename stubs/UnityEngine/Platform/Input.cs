// Stand-in for Unity's Input, Touch, TouchPhase and Gyroscope: headless. No touches, mouse buttons or gyroscope
// readings unless the start feeds them (UnityEngine.Headless.Engine.SetTouches / SetMouse).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Touches and mouse state come only from SetTouches and SetMouse. GetMouseButtonDown reports a
    /// button that SetMouse pressed only during the next frame by Time.frameCount. It returns false
    /// for indexes outside 0 to 2.
    /// </summary>
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        internal Gyroscope()
        {
        }

        public bool enabled { get; set; }

        public Vector3 rotationRateUnbiased
        {
            get { return Vector3.zero; }
        }
    }

    public static class Input
    {
        private static readonly List<Touch> touches = new List<Touch>();
        private static readonly bool[] buttonsDown = new bool[3];
        private static int buttonsFrame = -1;

        public static Gyroscope gyro { get; } = new Gyroscope();

        public static Vector3 mousePosition { get; private set; }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonsFrame == Time.frameCount && button >= 0 && button < buttonsDown.Length && buttonsDown[button];
        }

        internal static void SetTouches(Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
        }

        internal static void SetMouse(Vector3 position, int pressedButton)
        {
            mousePosition = position;
            for (int i = 0; i < buttonsDown.Length; i++)
            {
                buttonsDown[i] = i == pressedButton;
            }
            buttonsFrame = Time.frameCount + 1;
        }
    }
}
