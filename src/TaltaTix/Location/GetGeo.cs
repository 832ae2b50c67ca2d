using System;
using TaltaTix.Backend;

namespace TaltaTix.Location
{
    // Asks the game server where the player is (country, time zone).
    public class GetGeo : GameRequest
    {
        public GetGeo(Action<Response> response) : base(response)
        {
        }

        public override string ActionName
        {
            get { return "get_geo"; }
        }

        public override Type ModelDataType
        {
            get { return typeof(GeoModel); }
        }
    }
}
