// Replacement for Photon TrueSync's TSPlayerInfo: a player of the lockstep simulation, by its room id.
namespace TrueSync
{
    public class TSPlayerInfo
    {
        public TSPlayerInfo(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }
}
