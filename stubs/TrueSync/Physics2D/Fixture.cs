// Stand-in for TrueSync.Physics2D's Fixture (a shape attached to a body). The bundled Physics2D files only name it in fields and
// delegate signatures, so it holds nothing: no physics engine runs (the battle uses FP ranges).
namespace TrueSync.Physics2D
{
    public class Fixture
    {
    }
}
