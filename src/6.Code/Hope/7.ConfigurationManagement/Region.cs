// A server region of the Regions settings: its name, the address RegionalMapping pings and whether it is offered.
using System;

namespace TaltaTix.Hope
{
    [Serializable]
    public class Region
    {
        public string Name;
        public string RegionAddress;
        public bool Enabled;
    }
}
