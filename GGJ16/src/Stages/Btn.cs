/*
 * Draws a texture, loaded by asset name, centred on a position and tinted blue, and reports
 * whether a point falls on it. The texture and sprite batch are only set in LoadContent, so
 * Origin, Draw and HitTest need it to have run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GGJ16.Stages
{
    class Btn : DrawableGameComponent
    {
        protected string _assetName;
        protected Texture2D _tx;
        protected SpriteBatch _spriteBatch;

        public Vector2 Position;
        public Vector2 Origin { get { return new Vector2(_tx.Width, _tx.Height) / 2.0f; } }

        public Btn(Game game, string assetName, float x, float y)
            : base(game)
        {
            this._assetName = assetName;
            this.Position = new Vector2(x, y);
        }

        protected override void LoadContent()
        {
            _tx = Game.Content.Load<Texture2D>(_assetName);
            _spriteBatch = new SpriteBatch(Game.GraphicsDevice);
        }

        public override void Draw(GameTime gameTime)
        {
            _spriteBatch.Begin();
            _spriteBatch.Draw(_tx, this.Position, null, Color.Blue, 0, Origin, 1, SpriteEffects.None, 0);
            _spriteBatch.End();
        }

        internal bool HitTest(float x, float y)
        {
            // Adding Origin lines the box test up with the centred drawing: a 100x40 texture at
            // (200,100) hits for x in [150,250) and y in [80,120).
            x += Origin.X;
            y += Origin.Y;
            if (x >= Position.X && x < Position.X + _tx.Width && y >= Position.Y && y < Position.Y + _tx.Height)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
