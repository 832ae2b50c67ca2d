/*
 * Spins a RectTransform about its Z axis at rotationSpeed degrees per second, adding to the angle
 * each frame; a negative speed turns it the other way.
 */
using UnityEngine;

namespace TaltaTix.Hope.UI.Common
{
    public class LoadingIcon : MonoBehaviour
    {
        #region Serialized
        [SerializeField]
        float rotationSpeed;
        #endregion

        #region Properties
        float degress;
        RectTransform rectTransform;
        #endregion

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            degress += rotationSpeed * Time.deltaTime;
            rectTransform.localRotation = Quaternion.Euler(0,0,degress);
        }
    }
}
