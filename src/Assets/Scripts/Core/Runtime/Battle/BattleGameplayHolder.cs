// Holds the battle simulation: creates the TrueSync manager with the player prefab once the battle scene is
// loaded, and destroys it when the battle is over.
using TrueSync;
using UnityEngine;

namespace TaltaTix.Hope.Battle
{
    public class BattleGameplayHolder : MonoBehaviour
    {
        [SerializeField] private GameObject playerPrefab;

        public TrueSyncManager TrueSyncManager { get; private set; }

        public void Create()
        {
            Debug.Assert(TrueSyncManager == null, "The battle simulation already exists!");

            GameObject managerObject = new GameObject("TrueSyncManager");
            TrueSyncManager = managerObject.AddComponent<TrueSyncManager>();
            TrueSyncManager.playerPrefabs = new[] { playerPrefab };
        }

        public void Destroy()
        {
            if (TrueSyncManager != null)
            {
                Destroy(TrueSyncManager.gameObject);
            }

            TrueSyncManager = null;
        }
    }
}
