// Replacement for Photon TrueSync's TrueSyncManager: a plain lockstep driver. On Start it spawns the player
// prefabs once per player (owner set); then each FixedUpdate it gathers the local player's input for the tick
// syncWindow ticks ahead (OnSyncedInput, sent through the channel when two machines play) and, once every player's
// input for the current tick is there, runs OnSyncedUpdate on every TrueSyncBehaviour and advances Time by
// the locked time step. The channel is the Photon room's when online (ticks start once every player's driver
// listens); offline there is none and player 1 plays alone, undelayed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TrueSync
{
    public class TrueSyncManager : MonoBehaviour
    {
        private const int OfflinePlayerId = 1;

        private static TrueSyncManager instance;

        public GameObject[] playerPrefabs = new GameObject[0];

        public TrueSyncConfig customConfig = new TrueSyncConfig();

        private readonly Dictionary<int, Dictionary<int, InputData>> inputsByTick = new Dictionary<int, Dictionary<int, InputData>>();
        private readonly HashSet<TrueSyncBehaviour> startedBehaviours = new HashSet<TrueSyncBehaviour>();
        private List<TSPlayerInfo> players = new List<TSPlayerInfo>();
        private ILockstepChannel channel;
        private int localPlayerId = OfflinePlayerId;
        private int startFrame;
        private bool running;
        private int inputDelay;
        private int tick;
        private int nextInputTick;
        private FP time = FP.Zero;

        public static FP Time
        {
            get { return instance != null ? instance.time : FP.Zero; }
        }

        public static FP DeltaTime
        {
            get { return instance != null ? instance.customConfig.lockedTimeStep : FP.Zero; }
        }

        // The network side calls this with what another machine sent for one of its ticks.
        public static void ReceiveInput(int playerId, int tick, byte[] input)
        {
            if (instance != null && tick >= instance.tick)
            {
                instance.InputsOf(tick)[playerId] = InputData.FromBytes(input);
            }
        }

        private void Awake()
        {
            instance = this;
            channel = PhotonLockstepChannel.Open();
        }

        private void Start()
        {
            IEnumerable<int> ids = channel != null ? channel.PlayerIds : new[] { OfflinePlayerId };
            localPlayerId = channel != null ? channel.LocalPlayerId : OfflinePlayerId;
            players = ids.OrderBy(id => id).Select(id => new TSPlayerInfo(id)).ToList();
            startFrame = UnityEngine.Time.frameCount;
            UnityEngine.Time.fixedDeltaTime = (float)customConfig.lockedTimeStep;

            foreach (TSPlayerInfo player in players)
            {
                foreach (GameObject prefab in playerPrefabs)
                {
                    GameObject spawned = Instantiate(prefab);
                    foreach (TrueSyncBehaviour behaviour in spawned.GetComponentsInChildren<TrueSyncBehaviour>())
                    {
                        behaviour.owner = player;
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            // The spawned players get their Start on the next frame: the first tick waits for it.
            if (UnityEngine.Time.frameCount == startFrame)
            {
                return;
            }

            if (!running && channel != null && !channel.AllPlayersReady())
            {
                return;
            }

            if (!running)
            {
                // The window is read when the first tick runs: the battle sets it after creating the manager.
                running = true;
                inputDelay = channel != null ? customConfig.syncWindow : 0;
                nextInputTick = inputDelay;
            }

            List<TrueSyncBehaviour> behaviours = FindObjectsOfType<TrueSyncBehaviour>()
                .OrderBy(behaviour => behaviour.owner != null ? behaviour.owner.Id : 0)
                .ToList();

            if (nextInputTick <= tick + inputDelay)
            {
                GatherLocalInput(behaviours);
            }

            if (HasAllInputs(tick))
            {
                Step(behaviours);
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }

            channel?.Close();

            TrueSyncInput.Writing = null;
            TrueSyncInput.Reading = null;
        }

        private void GatherLocalInput(List<TrueSyncBehaviour> behaviours)
        {
            InputData input = new InputData();
            TrueSyncInput.Writing = input;
            foreach (TrueSyncBehaviour behaviour in behaviours)
            {
                if (behaviour.owner != null && behaviour.owner.Id == localPlayerId)
                {
                    behaviour.OnSyncedInput();
                }
            }

            TrueSyncInput.Writing = null;

            InputsOf(nextInputTick)[localPlayerId] = input;
            channel?.SendInput(nextInputTick, input.ToBytes());
            nextInputTick++;
        }

        // Ticks before the input delay carry no input on any machine.
        private bool HasAllInputs(int forTick)
        {
            if (forTick < inputDelay)
            {
                return true;
            }

            Dictionary<int, InputData> inputs = InputsOf(forTick);
            return players.All(player => inputs.ContainsKey(player.Id));
        }

        private void Step(List<TrueSyncBehaviour> behaviours)
        {
            foreach (TrueSyncBehaviour behaviour in behaviours)
            {
                if (startedBehaviours.Add(behaviour))
                {
                    behaviour.OnSyncedStart();
                }
            }

            Dictionary<int, InputData> inputs = InputsOf(tick);
            foreach (TrueSyncBehaviour behaviour in behaviours)
            {
                InputData input = null;
                if (behaviour.owner != null)
                {
                    inputs.TryGetValue(behaviour.owner.Id, out input);
                }

                TrueSyncInput.Reading = input;
                behaviour.OnSyncedUpdate();
            }

            TrueSyncInput.Reading = null;
            inputsByTick.Remove(tick);
            startedBehaviours.RemoveWhere(behaviour => behaviour == null);
            tick++;
            time += customConfig.lockedTimeStep;
        }

        private Dictionary<int, InputData> InputsOf(int forTick)
        {
            if (!inputsByTick.TryGetValue(forTick, out Dictionary<int, InputData> inputs))
            {
                inputs = new Dictionary<int, InputData>();
                inputsByTick[forTick] = inputs;
            }

            return inputs;
        }
    }
}
