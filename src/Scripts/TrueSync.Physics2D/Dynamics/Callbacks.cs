/*
 * Declares the body type and special-sensor enums, plus delegate signatures for collision
 * filtering, contact begin and end, collision and separation events, and callbacks that take a
 * body, joint, controller or fixture.
 */
namespace TrueSync.Physics2D
{
    
    /// <summary>
    /// Static is zero, so a default BodyType value is Static.
    /// </summary>
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic,
    }

    public enum BodySpecialSensor
    {
        None,
        ActiveOnce,
        ActiveAll,
    }

    public delegate bool CollisionFilterDelegate(Fixture fixtureA, Fixture fixtureB);

    public delegate bool BeforeCollisionEventHandler(Fixture fixtureA, Fixture fixtureB);

    public delegate bool BeginContactDelegate(Contact contact);

    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// The last parameter passes the ContactVelocityConstraint to handlers that run after the
    /// collision.
    /// </summary>
    public delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact, ContactVelocityConstraint impulse);

    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    public delegate void EndContactDelegate(Contact contact);

    public delegate void BodyDelegate(Body body);

    public delegate void JointDelegate(Joint2D joint);

    public delegate void ControllerDelegate(Controller controller);

    public delegate void FixtureDelegate(Fixture fixture);

    /// <summary>
    /// Passing by ref hands over both proxy structs without copying them, and the handler can
    /// change the caller's values.
    /// </summary>
    public delegate void BroadphaseDelegate(ref FixtureProxy proxyA, ref FixtureProxy proxyB);
}
