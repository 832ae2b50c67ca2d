/*
 * Picks the network region with the lowest ping and remembers it across sessions.
 * FindClosestRegion returns a region cached in PlayerPrefs if there is one; otherwise it enables
 * the component and starts a coroutine. The coroutine resolves each enabled region's address to
 * IPv4, pings it with UnityEngine.Ping, and fills asyncPingResults by region name. Update does
 * nothing while the component is disabled; once the dictionary holds one entry per enabled region,
 * it selects the smallest value, disables itself, caches the choice and calls the stored callback.
 * Regions that fail DNS or time out are recorded as int.MaxValue so the count still completes.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Hope
{
    public class RegionalMapping : MonoSingleton<RegionalMapping>
    {
        /// <summary>
        /// Asset listing every region; only the ones returned by GetEnabledRegions take part.
        /// </summary>
        [SerializeField]
        private Regions regionConfig;

        public string ClosestRegion { get; private set; }

        private List<Region>                           enabledRegions;
        /// <summary>
        /// Written by the ping coroutine and read by Update; keys are region names, and unreachable
        /// or timed-out regions hold int.MaxValue.
        /// </summary>
        private ConcurrentDictionary<string, long>     asyncPingResults;
        /// <summary>
        /// Stored so that Update, which runs frames later, can deliver the result.
        /// </summary>
        private System.Action<string>                  regionCallback;
        private const string                           regionKey = "currentRegionKey";
        
        /// <summary>
        /// Pairs an in-flight ping with the region it measures, so results can be keyed by region
        /// name.
        /// </summary>
        struct RegionPing
        {
            public UnityEngine.Ping ping;
            public Region region;
        }

        /// <summary>
        /// WARNING: This code overrides the Awake function! Don't forget to call this function if you need to add something to it!
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // Disable update to save on resources.
            enabled = false;

            // Read once at startup; Update compares the result count against the size of this
            // list.
            enabledRegions = regionConfig.GetEnabledRegions();
            Debug.Assert(enabledRegions.Count > 0, "Region count must be greater than 0!");
        }

        /// <summary>
        /// Find the best region and return the result in the callback.
        /// </summary>
        public void FindClosestRegion(System.Action<string> callback)
        {
            regionCallback = callback;

            // PlayerPrefs.GetString gives an empty string when the key is absent, so a cached
            // region skips all pinging and is reused on every later call.
            ClosestRegion = PlayerPrefs.GetString(regionKey);

            if (!string.IsNullOrEmpty(ClosestRegion))
            {
                callback(ClosestRegion);
            }
            else
            {
                // Turning the component on lets Update poll for completion while the coroutine
                // runs.
                enabled = true;

                StartCoroutine(PingRegionsUnity(enabledRegions));
            }
        }

        private IEnumerator PingRegionsUnity(List<Region> regions)
        {
            Debug.Assert(asyncPingResults == null, "Non empty result dictionary!");
            asyncPingResults = new ConcurrentDictionary<string, long>();

            // Only one region found, it has to be the region we will use!
            // Don't ping it because you're connected to it;)
            if (regions.Count == 1)
            {
                // A lone region is stored with ping 0 without being pinged, which completes the
                // count on the next Update.
                asyncPingResults.TryAdd(regions[0].Name, 0);
            }
            else
            {
                var regionPings = new List<RegionPing>(regions.Count);

                for (int i = 0; i < regions.Count; ++i)
                {
                    string resolvedIP;
                    // Regions whose address does not resolve to IPv4 are not pinged; the fill-in
                    // loop after the wait gives them int.MaxValue.
                    if (TryGetIP(regions[i].RegionAddress, out resolvedIP))
                    {
                        RegionPing regionPing = new RegionPing()
                        {
                            ping = new UnityEngine.Ping(resolvedIP),
                            region = regions[i]
                        };

                        regionPings.Add(regionPing);
                    }
                }

                //  NOTE: Ping class return -1 when it got timeout. However, if the address is incorrect OR DNS didnt work properly, it will return 0!
                // This code below will make it as timeout just in case!
                float timeoutMax = 5f;
                // Polls every frame until every ping reports isDone or about 5 seconds of frame
                // time have passed. A finished ping of 0 or less is stored as int.MaxValue, so it
                // can never win. TryAdd keeps the first value stored for a region, so checks on
                // later frames do not overwrite it.
                yield return new WaitUntil(() =>
                {
                    bool result = true;
                    for (int i = 0; i < regionPings.Count; ++i)
                    {
                        if(regionPings[i].ping.isDone)
                        {
                            int pingTime = regionPings[i].ping.time;
                            asyncPingResults.TryAdd(regionPings[i].region.Name, pingTime > 0 ? pingTime : int.MaxValue);
                        }
                        result &= regionPings[i].ping.isDone;
                    }
                    // Counts down by frame time; at 60 fps, for example, about 300 frames pass
                    // before the wait ends, whether or not pings are still pending.
                    timeoutMax -= Time.deltaTime;

                    if (timeoutMax < 0)
                    {
                        result = true;
                    }

                    return result;
                });

                // Any region still missing, whether unresolved or pending at timeout, gets
                // int.MaxValue, so the dictionary reaches one entry per region and Update can
                // finish.
                for (int i = 0; i < regions.Count; ++i)
                {
                     if(!asyncPingResults.ContainsKey(regions[i].Name))
                     {
                        asyncPingResults.TryAdd(regions[i].Name, int.MaxValue);
                     }
                }

                foreach (var result in asyncPingResults)
                {
                    Debug.LogFormat("Pinging {0}: {1}", result.Key, result.Value);
                }
            }
        }

        /// <summary>
        /// Resolves a host name through DNS and returns the first IPv4 address as a string for
        /// UnityEngine.Ping. An IPv6-only host, an empty result or a DNS exception all return false
        /// with an empty string.
        /// </summary>
        private bool TryGetIP(string hostAddress, out string resolvedIP)
        {
            try
            {
                IPHostEntry host = Dns.GetHostEntry(hostAddress);
                if (host.AddressList != null && host.AddressList.Length > 0)
                {
                    // Find IPV4 address family
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            resolvedIP = ip.ToString();
                            return true;
                        }
                    }
                }
            }   
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }

            resolvedIP = string.Empty;
            return false;
        }

        /// <summary>
        /// Alternative ping path through Backend.Ping.RunPingAsync, storing each round trip from
        /// its callback; a lone region is again stored as 0 without pinging.
        /// </summary>
        private void PingRegions(Region[] regions)
        {
            Debug.Assert(asyncPingResults == null, "Non empty result dictionary!");
            asyncPingResults = new ConcurrentDictionary<string, long>();

            // Only one region found, it has to be the region we will use!
            // Don't ping it because you're connected to it;)
            if (regions.Length == 1)
            {
                asyncPingResults.TryAdd(regions[0].Name, 0);
                return;
            }

            for (int i = 0; i < regions.Length; ++i)
            {
                var region = regions[i];
                Backend.Ping.RunPingAsync(region.RegionAddress, (long rt) =>
                {
                    Debug.LogFormat("Pinging {0}: {1}", region.Name, rt);
                    // Results are added as each callback fires, and Update picks them up once
                    // every region is present.
                    asyncPingResults.TryAdd(region.Name, rt);
                });
            }
        }

        private void Update()
        {
            Debug.Assert(asyncPingResults != null, "Ping result cant be empty!");
            Debug.Assert(regionCallback != null, "Result callback cant be empty!");

            // Nothing happens until every enabled region has a result; then the lowest value wins,
            // and on a tie the region enumerated first is kept. For example, {A: 80, B: 45, C:
            // int.MaxValue} selects B.
            if (asyncPingResults.Count == enabledRegions.Count)
            {
                var fastestPing = long.MaxValue;
                foreach (var result in asyncPingResults)
                {
                    if (result.Value < fastestPing)
                    {
                        fastestPing = result.Value;
                        ClosestRegion = result.Key;
                    }
                }

                // Disabling stops further Update calls, so the callback fires once per search.
                enabled = false;

                Debug.LogFormat("Closest region: {0}", ClosestRegion);

                // Saving the region makes later FindClosestRegion calls return it without pinging.
                PlayerPrefs.SetString(regionKey, ClosestRegion);
                regionCallback(ClosestRegion);
            }
        }
    }
}
