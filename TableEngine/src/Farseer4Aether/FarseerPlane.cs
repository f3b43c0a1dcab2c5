using FarseerPhysics.Dynamics;

namespace Farseer4Aether
{
    /// <summary>
    /// A FarseerPlanePlasma with the physics World that its bodies live in.
    /// </summary>
    public class FarseerPlane : FarseerPlanePlasma
    {
        public World World { get; private set; }

        public FarseerPlane()
        {
            World = new World();
        }
    }
}
