/*
 * Moves a UI background sideways with the device's gyroscope Y rotation rate to give a parallax
 * effect. Init must run before StartParallax, because it caches the RectTransform and turns the
 * gyro on. Without a gyroscope the coroutine loop exits at once and the background stays where it
 * is.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace TaltaTix.Hope.UI.MainMenu
{
    public class BackgroundController : MonoBehaviour
    {
        /// <summary>
        /// Divides the unbiased rotation rate in rad/s, so a rate of 20 becomes 1 before moveSpeed
        /// is applied.
        /// </summary>
        private const float gyroNormalizeValue = 20f;

        [SerializeField] private float moveSpeed;
        [SerializeField] private float moveBackSpeed;
        [SerializeField] private float minPosX;
        [SerializeField] private float maxPosX;

        private RectTransform currentTransform;
        private float gyroY;
        private Gyroscope gyro;
        private bool isGyroEnabled;

        public void Init()
        {
            currentTransform = GetComponent<RectTransform>();
            EnableGyro();
        }

        public void StartParallax()
        {
            StartCoroutine(UpdateParallaxing());
        }

        private float GetNormalizeGyroRotationRateYValue()
        {
            return gyro.rotationRateUnbiased.y / gyroNormalizeValue;
        }

        private void EnableGyro()
        {
            if (SystemInfo.supportsGyroscope)
            {
                gyro = Input.gyro;
                gyro.enabled = true;

                isGyroEnabled = true;
            }
            else
            {
                isGyroEnabled = false;
            }
        }

        private IEnumerator UpdateParallaxing()
        {
            while (isGyroEnabled)
            {
                gyroY = GetNormalizeGyroRotationRateYValue();
                currentTransform.Translate(gyroY * moveSpeed * Time.deltaTime, 0, 0);
                // Each frame the position eases back toward x = 0 at moveBackSpeed and is then
                // clamped to minPosX..maxPosX with y forced to 0. The background drifts while the
                // device turns and recentres when it is still.
                var newX = Mathf.Lerp(currentTransform.anchoredPosition.x, 0, moveBackSpeed * Time.deltaTime) ;
                currentTransform.anchoredPosition = new Vector3(Mathf.Clamp(newX, minPosX, maxPosX), 0, 0);
                yield return null;
            }
        }
    }
}
