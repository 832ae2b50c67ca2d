// Stand-in for TrueSync.Physics2D's Controller (a controller acting on bodies). The bundled Physics2D files only name it in fields and
// delegate signatures, so it holds nothing: no physics engine runs (the battle uses FP ranges).
namespace TrueSync.Physics2D
{
    public class Controller
    {
    }
}
