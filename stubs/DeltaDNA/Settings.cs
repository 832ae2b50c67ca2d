// Stand-in for the DeltaDNA analytics SDK's Settings: the behaviour switches that src sets.
namespace DeltaDNA
{
    public class Settings
    {
        public bool OnFirstRunSendNewPlayerEvent { get; set; } = true;
    }
}
