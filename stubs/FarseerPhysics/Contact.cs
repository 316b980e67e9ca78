// Part of the working replacement for the Farseer Physics engine, which no package serves.
namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// Two fixtures that touch: a dynamic body's circle (FixtureA) and a static body's fixture
    /// (FixtureB). It lives from the sub-step they start touching to the one they stop.
    /// </summary>
    public class Contact
    {
        internal Fixture FixtureA;
        internal Fixture FixtureB;

        /// <summary>
        /// False once an OnCollision handler has refused the contact: it then gets no response.
        /// </summary>
        internal bool Enabled = true;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
        }
    }
}
