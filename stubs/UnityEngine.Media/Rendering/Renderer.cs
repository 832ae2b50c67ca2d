// Stand-in for Unity's Renderer, MeshRenderer and SkinnedMeshRenderer: headless, nothing is drawn. A renderer has
// one material slot, holding a blank material as the scene would; reading material (or materials) gives the
// renderer its own copy of it, as Unity does.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private Material sharedMaterialValue;
        private bool instanced;

        public Material material
        {
            get
            {
                if (!instanced && sharedMaterialValue != null)
                {
                    sharedMaterialValue = new Material(sharedMaterialValue);
                    instanced = true;
                }
                return sharedMaterialValue;
            }
            set
            {
                sharedMaterialValue = value;
                instanced = true;
            }
        }

        public Material[] materials
        {
            get
            {
                Material m = material;
                return m == null ? new Material[0] : new[] { m };
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}
