/*
 * The page manager is added as a game component, so base.Update and base.Draw update and draw its
 * pages; Game1 itself only clears the screen to black first and checks each frame whether any page
 * is left.
 */
using GGJ16.Pages.Menus;
using Microsoft.Xna.Framework;
using tainicom.PageManager;

namespace GGJ16
{
    /// <summary>
    /// Opens the stage page in a 1280x720 window and exits once the page is gone.
    /// </summary>
    public class Game1 : Game
    {
        PageManager _pageManager;

        public Game1()
        {
            // The manager registers itself with the game in its constructor, so the new instance
            // need not be kept in a field.
            new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720 };
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            _pageManager = new PageManager(this);
            Components.Add(_pageManager);
        }

        protected override void Initialize()
        {
            base.Initialize();
            _pageManager.AddPage(new Stage03Page(_pageManager));
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (_pageManager.Pages.Count == 0)
                Exit();
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}
