// Stand-in for TrueSync.Physics2D's ContactID (the id of a contact point's features). The bundled Physics2D files only name it in fields and
// delegate signatures, so it holds nothing: no physics engine runs (the battle uses FP ranges).
namespace TrueSync.Physics2D
{
    public struct ContactID
    {
    }
}
