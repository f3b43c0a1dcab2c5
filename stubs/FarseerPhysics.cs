// Stand-in for the Farseer Physics engine (FarseerPhysics.Dynamics), which no registry serves: a
// World that keeps its bodies and moves each by its velocity at every Step; nothing collides.
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace FarseerPhysics.Dynamics
{
    public class Body
    {
        public Vector2 Position;
        public Vector2 LinearVelocity;
    }

    public class World
    {
        public List<Body> BodyList { get; } = new List<Body>();

        public void AddBody(Body body)
        {
            BodyList.Add(body);
        }

        public void Step(float seconds)
        {
            foreach (var body in BodyList)
                body.Position += body.LinearVelocity * seconds;
        }
    }
}
