// Stand-in for TrueSync.Physics2D's FixedArray2<T> (an inline array of two values). The bundled Physics2D
// files only name it in a field, so it holds nothing: no physics engine runs (the battle uses FP ranges).
namespace TrueSync.Physics2D
{
    public struct FixedArray2<T>
    {
    }
}
