// Stand-in for TrueSync.Physics2D's ContactVelocityConstraint (the solver's impulses of a contact). The bundled Physics2D files only name it in fields and
// delegate signatures, so it holds nothing: no physics engine runs (the battle uses FP ranges).
namespace TrueSync.Physics2D
{
    public class ContactVelocityConstraint
    {
    }
}
