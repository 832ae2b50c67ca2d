// Replacement for Photon TrueSync's TSVector2 (a 2D vector of FP). Only the bundled Physics2D structs name it,
// in fields nobody reads, so it holds nothing: no 2D physics runs (the battle uses FP ranges).
namespace TrueSync
{
    public struct TSVector2
    {
    }
}
