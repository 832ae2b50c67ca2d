/*
 * Shows 3D models in the UI through one render texture. The texture is created on the first Init,
 * sized to the RawImage's rect, and shared by the environment camera and the image. SetRender
 * switches the camera and image on or off together. AddTargetModel parents models under the render
 * environment and tracks them, so RemoveTargetModel detaches only tracked ones. The texture is
 * released when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TaltaTix.UI
{
    /// <summary>
    /// Shows 3D models (avatars, loot boxes) in the UI: the environment camera renders the models placed in the
    /// render environment into a texture that a RawImage displays.
    /// </summary>
    public class RenderToTextureRenderer : MonoBehaviour
    {
        [SerializeField]
        private GameObject renderEnvironment;

        [SerializeField]
        protected Camera environmentCamera;

        [SerializeField]
        private RawImage targetImage;

        protected List<GameObject> renderingModels = new List<GameObject>();

        private RenderTexture renderTexture;

        public GameObject RenderEnvironment
        {
            get { return renderEnvironment; }
        }

        public virtual void Init()
        {
            if (renderTexture == null)
            {
                Rect rect = targetImage.rectTransform.rect;
                // The size is truncated to whole pixels and never updated later, so the first Init
                // must run after layout has sized the image. 24 is the depth buffer's bit count.
                renderTexture = new RenderTexture((int)rect.width, (int)rect.height, 24);
                environmentCamera.targetTexture = renderTexture;
                targetImage.texture = renderTexture;
            }
            // Runs on every Init, even when the texture already exists, so Init also re-enables
            // rendering after SetRender(false).
            SetRender(true);
        }

        public void SetRender(bool render)
        {
            environmentCamera.enabled = render;
            targetImage.enabled = render;
        }

        public virtual void AddTargetModel(GameObject gameObject)
        {
            // Passing false keeps the model's local position, rotation and scale, now relative to
            // the environment.
            gameObject.transform.SetParent(renderEnvironment.transform, false);
            renderingModels.Add(gameObject);
        }

        public virtual void RemoveTargetModel(GameObject gameObject)
        {
            if (renderingModels.Remove(gameObject))
            {
                // Only unparented to the scene root; the model is not deactivated or destroyed.
                gameObject.transform.SetParent(null);
            }
        }

        protected virtual void OnDestroy()
        {
            if (renderTexture != null)
            {
                // The camera is detached first so it stops targeting the texture that is about to
                // be destroyed.
                environmentCamera.targetTexture = null;
                Destroy(renderTexture);
            }
        }
    }
}
