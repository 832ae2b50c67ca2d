// Turns the model a RenderToTextureRenderer shows about its up axis as the player drags a finger sideways.
using UnityEngine;

namespace TaltaTix.UI
{
    public class TextureRendererRotator : MonoBehaviour
    {
        [SerializeField]
        private float degreesPerPixel = 0.5f;

        private Transform target;
        private Vector2 lastTouchPosition;

        public void Init(GameObject target)
        {
            this.target = target.transform;
        }

        private void Update()
        {
            if (target == null || Input.touchCount == 0)
            {
                return;
            }

            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Moved)
            {
                target.Rotate(Vector3.up, (lastTouchPosition.x - touch.position.x) * degreesPerPixel);
            }
            lastTouchPosition = touch.position;
        }
    }
}
