// Stand-in for TrueSync.Physics2D's Joint2D (a joint between bodies). The bundled Physics2D files only name it in fields and
// delegate signatures, so it holds nothing: no physics engine runs (the battle uses FP ranges).
namespace TrueSync.Physics2D
{
    public class Joint2D
    {
    }
}
