// Stand-in for the page manager (tainicom.PageManager): the screen's size.
using Microsoft.Xna.Framework;

namespace tainicom.PageManager
{
    public class ScreenInfo
    {
        public static ScreenInfo Current { get; set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public ScreenInfo(int width, int height)
        {
            Width = width;
            Height = height;
        }

        /// <summary>The game runs on a landscape screen, so the projection needs no turn.</summary>
        public Matrix OrientationProjection(Matrix projection)
        {
            return projection;
        }
    }
}
