using Microsoft.Xna.Framework;
using tainicom.Aether.Engine;

namespace Farseer4Aether
{
    public class FarseerPlaneManager : BaseManager<FarseerPlane>
    {
        public FarseerPlaneManager() :
            base("FarseerPlanes")
        {
        }

        /// <summary>
        /// Ticks the particles of each plane, then steps its World by the elapsed time.
        /// </summary>
        public override void Tick(GameTime gameTime)
        {
            foreach (FarseerPlane plane in Root)
            {
                plane.Tick(gameTime);
                plane.World.Step((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }
    }
}
