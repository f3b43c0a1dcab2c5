// Stand-in for the page manager (tainicom.PageManager): a game component that loads each page in
// steps, then hands it the input, updates and draws it. Pages change at once, with no transitions.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;
using tainicom.PageManager.Enums;

namespace tainicom.PageManager.Enums
{
    /// <summary>A page is Hidden until its LoadContent has returned true.</summary>
    public enum EnumTransitionState { Hidden, VisibleFocus, VisibleNoFocus }

    public enum EnumTransitionSync { Concurrent }
}

namespace tainicom.PageManager.Events
{
    public class TransitionStateChangedEventArgs : EventArgs { }
}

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

    public interface IPage { }

    /// <summary>The mouse of this frame and the last, and the gestures of this frame.</summary>
    public class InputState
    {
        public MouseState MouseState;
        public MouseState PrevMouseState;
        public List<GestureSample> Gestures { get; } = new List<GestureSample>();
        public bool IsGestureAvailable { get { return Gestures.Count > 0; } }
    }

    public abstract class PageBase : IPage
    {
        protected PageManager pageManager;

        public Game Game { get { return pageManager.Game; } }
        /// <summary>While set, RemovePage keeps the page.</summary>
        public bool IsTransitionLocked { get; set; }
        public EnumTransitionState TransitionState { get; internal set; }
        public abstract GestureType EnabledGestures { get; }

        protected PageBase(PageManager pageManager)
        {
            this.pageManager = pageManager;
        }

        /// <summary>Called each frame until it returns true.</summary>
        public abstract bool LoadContent();
        public abstract bool SideloadContent();
        public abstract void HandleInput(InputState input);
        public abstract void Update(GameTime gameTime);
        public abstract void Draw(GameTime gameTime);
        public abstract void GetTransitionInfo(IPage pageB, out TimeSpan durationA, out EnumTransitionSync syncA);
    }

    public class PageManager : DrawableGameComponent
    {
        MouseState _mouseState;

        public List<PageBase> Pages { get; } = new List<PageBase>();
        public ScreenInfo ScreenInfo { get; private set; }

        public PageManager(Game game) : base(game) { }

        public override void Initialize()
        {
            base.Initialize();
            ScreenInfo = ScreenInfo.Current = new ScreenInfo(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
        }

        public void AddPage(PageBase page)
        {
            Pages.Add(page);
        }

        public void RemovePage(PageBase page)
        {
            if (!page.IsTransitionLocked)
                Pages.Remove(page);
        }

        /// <summary>
        /// A mouse makes no touch gestures under DesktopGL, so a move with the left button held
        /// is added as a FreeDrag whose Delta is the mouse's movement.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            var input = new InputState { PrevMouseState = _mouseState, MouseState = _mouseState = Mouse.GetState() };
            var gestures = new List<GestureSample>();
            while (TouchPanel.IsGestureAvailable)
                gestures.Add(TouchPanel.ReadGesture());
            var delta = (input.MouseState.Position - input.PrevMouseState.Position).ToVector2();
            if (input.MouseState.LeftButton == ButtonState.Pressed && input.PrevMouseState.LeftButton == ButtonState.Pressed && delta != Vector2.Zero)
                gestures.Add(new GestureSample(GestureType.FreeDrag, gameTime.TotalGameTime, input.MouseState.Position.ToVector2(), Vector2.Zero, delta, Vector2.Zero));

            foreach (var page in Pages.ToArray())
            {
                if (page.TransitionState == EnumTransitionState.Hidden && !page.LoadContent())
                    continue;
                page.TransitionState = EnumTransitionState.VisibleFocus;
                TouchPanel.EnabledGestures = page.EnabledGestures;
                input.Gestures.Clear();
                input.Gestures.AddRange(gestures.Where(g => (g.GestureType & page.EnabledGestures) != 0));
                page.HandleInput(input);
                page.Update(gameTime);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (var page in Pages.Where(p => p.TransitionState != EnumTransitionState.Hidden))
                page.Draw(gameTime);
        }
    }
}
