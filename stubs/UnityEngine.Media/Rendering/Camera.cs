// Stand-in for Unity's Camera: headless, nothing is drawn (Render and replacement shaders have no effect). It keeps
// its perspective settings and target texture and maps screen and viewport points as a perspective camera does;
// Camera.main is the first enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float fieldOfViewValue = 60f;
        [SerializeField] private float nearClip = 0.3f;
        [SerializeField] private float farClip = 1000f;
        [SerializeField] private bool physicalProperties;

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera")); }
        }

        public float fieldOfView
        {
            get { return fieldOfViewValue; }
            set { fieldOfViewValue = value; }
        }

        public float nearClipPlane
        {
            get { return nearClip; }
            set { nearClip = value; }
        }

        public float farClipPlane
        {
            get { return farClip; }
            set { farClip = value; }
        }

        public bool usePhysicalProperties
        {
            get { return physicalProperties; }
            set { physicalProperties = value; }
        }

        public RenderTexture targetTexture { get; set; }

        private int pixelWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private int pixelHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? pixelWidth / (float)pixelHeight : 1f; }
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * position.z;
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void ResetReplacementShader()
        {
        }

        public void Render()
        {
        }
    }
}
