// Stand-in for the DeltaDNA analytics SDK's Configuration, as read from the ddna_configuration XML asset.
namespace DeltaDNA
{
    public class Configuration
    {
        public int environmentKey;
    }
}
