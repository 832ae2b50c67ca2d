/*
 * Asset holding the configured region list; GetEnabledRegions returns a new list of only the
 * entries whose Enabled flag is set, in their original order, so callers can change the list
 * without touching the asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Hope
{
    [CreateAssetMenu(menuName = "TaltaTix/Hope/RegionSettings")]
    public class Regions: ScriptableObject
    {
        [SerializeField]
        private Region[] regions;

        public List<Region> GetEnabledRegions()
        {
            List<Region> enabledRegions = new List<Region>();

            for (int i = 0; i < regions.Length; i++)
            {
                if(regions[i].Enabled)
                {
                    enabledRegions.Add(regions[i]);
                }
            }

            return enabledRegions;
        }
    }
}
