/*
 * Runs one stage screen. The left square of the window shows the 3D stage; the right side holds a
 * palette of op buttons, the stage CPU's program grid, and the Clear, Run, Stop and Exit buttons.
 * LoadContent keeps returning false until the StageContext has finished loading, then builds the
 * UI. Each Update ticks the engine, and the CPU too while it runs. Draw renders the stage,
 * palette, program and buttons in that order. Input goes through InputHandler objects, each
 * returning the handler for the next frame: idle, camera orbit, or dragging an op into a slot.
 */
using GGJ16.CPU;
using GGJ16.Stages;
using GGJ16Lib.Components.Map;
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using tainicom.Aether.Elementary.Cameras;
using tainicom.Aether.Engine;
using tainicom.PageManager;
using tainicom.PageManager.Enums;
using tainicom.PageManager.Events;

namespace GGJ16.Pages.Menus
{
    class StagePageBase : PageBase
    {
        /// <summary>
        /// Set by a derived page's constructor, as Stage03Page does. SideloadContent uses it, so it
        /// must exist before loading starts.
        /// </summary>
        protected StageContext _stageContext;
        protected SpriteBatch _spriteBatch;
        Btn btnClear;
        Btn btnRun;
        Btn btnStop;
        Btn btnExit;
        /// <summary>
        /// The current input state. HandleInput replaces it with whatever the handler returns.
        /// </summary>
        InputHandler _inputHandler;
        public StageContext StageContext { get { return _stageContext; } }

        public override GestureType EnabledGestures => GestureType.Tap | GestureType.FreeDrag;

        public StagePageBase(PageManager pageManager)
            : base(pageManager)
        {
            IsTransitionLocked = true;
        }
        public override bool LoadContent()
        {
            // Loading the stage takes several calls. This method therefore returns false until
            // loading completes, and the UI is built only once the stage is ready.
            if (!SideloadContent())
                return false;

            btnClear = new Btn(Game, "Pages/StageUI/Clear", 1165, 40);
            btnRun = new Btn(Game, "Pages/StageUI/Run", 1165, 90);
            btnStop = new Btn(Game, "Pages/StageUI/Stop", 1165, 140);
            btnExit = new Btn(Game, "Pages/StageUI/Exit", 1165, 190);
            btnClear.Initialize();
            btnRun.Initialize();
            btnStop.Initialize();
            btnExit.Initialize();

            _spriteBatch = new SpriteBatch(Game.GraphicsDevice);
            _inputHandler = new RootInputHandler(this);

            float x, y;

            y = 36;
            // The palette starts 36 px right of the square stage area, whose side equals the
            // viewport height. Buttons are 40 px apart: at height 720, Nop sits at x 756, Forward
            // at 796 and Return at 996.
            x = Game.GraphicsDevice.Viewport.Height + 36;
            int offset = 40;
            _opBtns.Add(new OpBtn(Game, OpType.Nop, "Ops/Nop", x, y));
            x += offset;
            _opBtns.Add(new OpBtn(Game, OpType.Forward, "Ops/Forward", x, y));
            x += offset;
            _opBtns.Add(new OpBtn(Game, OpType.Backward, "Ops/Backward", x, y));
            x += offset;
            _opBtns.Add(new OpBtn(Game, OpType.TurnLeft, "Ops/TurnLeft", x, y));
            x += offset;
            _opBtns.Add(new OpBtn(Game, OpType.TurnRight, "Ops/TurnRight", x, y));
            x += offset;
            _opBtns.Add(new OpBtn(Game, OpType.Call, "Ops/Call", x, y));
            x += offset;
            _opBtns.Add(new OpBtn(Game, OpType.Return, "Ops/Return", x, y));
            x += offset;

            foreach(var btn in _opBtns)
            {
                btn.Initialize();
            }
            return true;
        }
        public override bool SideloadContent()
        {
            if (!_stageContext.LoadStage())
                return false;
            return true;
        }
        void StartMenuPage_TransitionStateChanged(object sender, TransitionStateChangedEventArgs e)
        {

        }
        public override void HandleInput(InputState input)
        {
            // Input is handled only while the page has focus. The returned handler becomes the
            // state for the next frame.
            if (TransitionState == EnumTransitionState.VisibleFocus)
                _inputHandler = _inputHandler.HandleInput(input);
        }

        void SelectStage(MapStage item)
        {
        }
        public override void Update(GameTime gameTime)
        {
            if (TransitionState == EnumTransitionState.VisibleFocus)
            {
                var engine = _stageContext.Engine;
                engine.Tick(gameTime);
                // The first access to Cpu builds it from the loaded stage's Player1. The CPU is
                // updated after the engine tick in each frame.
                if (_stageContext.Cpu.Running)
                    _stageContext.Cpu.Update(gameTime);
            }
        }
        public override void Draw(GameTime gameTime)
        {
            // The page is drawn while visible with or without focus, so it still shows when
            // another page holds focus.
            if (TransitionState == EnumTransitionState.VisibleFocus || TransitionState == EnumTransitionState.VisibleNoFocus)
            {
                DrawStage(gameTime);
                DrawOps(gameTime);
                DrawCpu(gameTime);
                btnClear.Draw(gameTime);
                btnRun.Draw(gameTime);
                btnStop.Draw(gameTime);
                btnExit.Draw(gameTime);
            }
        }

        private void DrawStage(GameTime gameTime)
        {
            //set viewport
            var vp = Game.GraphicsDevice.Viewport;
            // The stage area is a square at the top left, with its side equal to the viewport
            // height. An aspect ratio of 1 matches it. The full viewport is restored afterwards so
            // the UI drawn next can cover the whole window.
            stageViewport = new Viewport(0, 0, vp.Height, vp.Height);
            Game.GraphicsDevice.Viewport = stageViewport;
            /* Render ONLY this table/context */
            ((IPerspectiveCamera)_stageContext.Camera).AspectRatio = 1;
            _stageContext.SetCamera();
            _stageContext.Engine.Render(gameTime);
            //restore viewport
            Game.GraphicsDevice.Viewport = vp;
        }


        private void DrawOps(GameTime gameTime)
        {
            foreach(var btn in _opBtns)
            {
                btn.Draw(gameTime);
            }
        }

        private void DrawCpu(GameTime gameTime)
        {
            var cpu = _stageContext.Cpu;
            _spriteBatch.Begin();
            for (int i = 0; i < cpu.Ops.Count; i++)
            {
                var op = cpu.Ops[i];
                var texture = op.TextureFactory(Game.Content);
                Vector2 position = GetOpPosition(i);
                Vector2 frameSize = new Vector2(32, 32);
                Color opColor = Color.Green;
                // The op at the instruction pointer is tinted red while the CPU runs. All other
                // ops are green.
                if (cpu.Running && cpu.IP == i)
                    opColor = Color.Red;
                // The origin is the full 32×32 frame, so each icon is drawn up and to the left of
                // its grid point and ends at it. DragOpInputHandler.HitTest uses the same box.
                _spriteBatch.Draw(texture, position, null, opColor, 0.0f, frameSize, 1.0f, SpriteEffects.None, 0.0f);
            }
            _spriteBatch.End();
        }

        Viewport stageViewport;

        private Vector2 GetOpPosition(int i)
        {
            var cols = 8;
            var origin = new Vector2(Game.GraphicsDevice.Viewport.Height + 32 + 16 + 8, 128);
            var opSize = new Vector2(32, 32);
            var offset = new Vector2(8, 8);
            // The grid has 8 columns with a 40 px pitch, starting at (height+56, 128). For
            // example, slot 9 is column 1, row 1, at (height+96, 168).
            var position = origin + new Vector2((offset.X + opSize.X) * (i % cols), (offset.Y + opSize.Y) * (i / cols));
            return position;
        }

        List<OpBtn> _opBtns = new List<OpBtn>();
        public override void GetTransitionInfo(IPage pageB, out TimeSpan durationA, out EnumTransitionSync syncA)
        {
            // This page takes no time on its side of a transition.
            durationA = TimeSpan.FromSeconds(0.0f);
            syncA = EnumTransitionSync.Concurrent;
        }
        /// <summary>
        /// Empties the program and puts Player1 back at its starting position, facing Left.
        /// OnBtnStop does the same reset but keeps the program.
        /// </summary>
        internal void OnBtnClear()
        {
            _stageContext.Cpu.Stop();
            _stageContext.Cpu.Clear();
            var player = (Player)_stageContext.Engine["Player1"];
            player.Position = player.StartingPosition.Position;
            player.Orientation = Player.OrientationEnum.Left;
        }
        internal void OnBtnRun()
        {
            // Stopping first means Run is always called on a stopped CPU, whatever state it was
            // in.
            _stageContext.Cpu.Stop();
            _stageContext.Cpu.Run();
        }
        internal void OnBtnStop()
        {
            _stageContext.Cpu.Stop();
            var player = (Player)_stageContext.Engine["Player1"];
            player.Position = player.StartingPosition.Position;
            player.Orientation = Player.OrientationEnum.Left;
        }
        internal void OnBtnExit()
        {
            _stageContext.Cpu.Stop();
            // The constructor locks transitions. The lock is released here, before the page
            // removes itself.
            IsTransitionLocked = false;
            pageManager.RemovePage(this);
        }



        /// <summary>
        /// Each handler processes one frame of input and returns the handler to use next. Returning
        /// this keeps the current state.
        /// </summary>
        abstract class InputHandler
        {
            protected StagePageBase _stagePageBase;
            internal abstract InputHandler HandleInput(InputState input);
            public InputHandler(StagePageBase stagePageBase)
            {
                _stagePageBase = stagePageBase;
            }
        }
        class RootInputHandler : InputHandler
        {
            public RootInputHandler(StagePageBase stagePageBase)
                : base(stagePageBase)
            {

            }
            internal override InputHandler HandleInput(InputState input)
            {
                var vp = _stagePageBase.Game.GraphicsDevice.Viewport;
                // A fresh left press (released last frame, pressed now) inside the stage square
                // starts camera orbiting.
                if (input.PrevMouseState.LeftButton == ButtonState.Released && input.MouseState.LeftButton == ButtonState.Pressed && input.MouseState.X < (vp.Height))
                {
                    return new StageInputHandler(_stagePageBase);
                }
                else if (input.PrevMouseState.LeftButton == ButtonState.Released && input.MouseState.LeftButton == ButtonState.Pressed)
                {
                    // Otherwise, a press on a palette button starts dragging that op. Only if no
                    // palette button is hit are the four command buttons tested, each one
                    // separately, and the state stays idle.
                    foreach (var opBtn in _stagePageBase._opBtns)
                    {
                        if (opBtn.HitTest(input.MouseState.X, input.MouseState.Y))
                        {
                            return new DragOpInputHandler(_stagePageBase, opBtn);
                        }
                    }
                    if (_stagePageBase.btnClear.HitTest(input.MouseState.X, input.MouseState.Y))
                        _stagePageBase.OnBtnClear();
                    if (_stagePageBase.btnRun.HitTest(input.MouseState.X, input.MouseState.Y))
                        _stagePageBase.OnBtnRun();
                    if (_stagePageBase.btnStop.HitTest(input.MouseState.X, input.MouseState.Y))
                        _stagePageBase.OnBtnStop();
                    if (_stagePageBase.btnExit.HitTest(input.MouseState.X, input.MouseState.Y))
                        _stagePageBase.OnBtnExit();

                }
                return this;
            }
        }
        class StageInputHandler : InputHandler
        {
            public StageInputHandler(StagePageBase stagePageBase)
                : base(stagePageBase)
            {

            }
            internal override InputHandler HandleInput(InputState input)
            {
                var stageContext = _stagePageBase._stageContext;
                var pageManager = _stagePageBase.pageManager;
                // Releasing the button ends the orbit and returns to the idle state.
                if (input.PrevMouseState.LeftButton == ButtonState.Pressed && input.MouseState.LeftButton == ButtonState.Released)
                    return new RootInputHandler(_stagePageBase);

                if (input.IsGestureAvailable)
                {
                    foreach (GestureSample gesture in input.Gestures)
                    {
                        switch (gesture.GestureType)
                        {
                            case GestureType.FreeDrag:
                                ICamera camera = stageContext.Camera;
                                // A drag across the full screen width turns the camera half a turn
                                // about the world up axis through the origin.
                                var angleX = (gesture.Delta.X / pageManager.ScreenInfo.Width) * MathHelper.Pi;
                                
                                
                                var xMatrix = Matrix.CreateFromAxisAngle(Vector3.Up, -angleX);
                                var position = camera.Position;
                                var positionUpdate = Vector3.Transform(position, xMatrix);
                                camera.Position = positionUpdate;
                                camera.LookAt = Vector3.Zero;
                                // The two cross products rebuild Up so it is perpendicular to the
                                // new forward direction.
                                var cameraUp = Vector3.Cross(camera.Forward, camera.Up);
                                camera.Up = Vector3.Cross(cameraUp, camera.Forward);



                                // yLimit is 1 when the camera looks straight down and 0 when it is
                                // level. A positive angleY is applied only while yLimit is below
                                // 0.9, and a negative one only while it is above 0.4. The check
                                // happens before the step, so one large drag can move a little
                                // past either bound.
                                var yLimit = Vector3.Dot(camera.Forward, Vector3.Down);

                                var angleY = gesture.Delta.Y / pageManager.ScreenInfo.Height;
                                if ((angleY > 0 && 0.90 > yLimit) || (angleY < 0 && yLimit > 0.4))
                                {
                                    var cameraLeft = camera.Left;
                                    // A full-height drag tilts the camera by a quarter turn about
                                    // its left axis.
                                    var yMatrix = Matrix.CreateFromAxisAngle(cameraLeft, angleY * MathHelper.Pi / 2);
                                    position = camera.Position;
                                    positionUpdate = Vector3.Transform(position, yMatrix);
                                    camera.Position = positionUpdate;
                                }


                                camera.LookAt = Vector3.Zero;
                                // Up is rebuilt from world up, so the camera does not roll after
                                // the tilt.
                                cameraUp = Vector3.Cross(camera.Forward, Vector3.Up);
                                camera.Up = Vector3.Cross(cameraUp, camera.Forward);
                                
                                break;
                        }
                    }
                }
                return this;
            }
        }
        /// <summary>
        /// Also a drawable game component, so the game draws the dragged icon each frame at
        /// DrawOrder 1000 until the drag ends.
        /// </summary>
        class DragOpInputHandler : InputHandler, IGameComponent, IDrawable
        {
            OpBtn _opBtn;
            public DragOpInputHandler(StagePageBase stagePageBase, OpBtn opBtn)
                : base(stagePageBase)
            {
                _opBtn = opBtn;
                // The handler is registered here and removed on release. It draws itself only
                // while it is in Game.Components.
                _stagePageBase.Game.Components.Add(this);
            }
            internal override InputHandler HandleInput(InputState input)
            {
    
                // The mouse position is stored each frame for Draw, which places the dragged icon
                // at the mouse.
                _msPos = new Vector2(input.MouseState.X, input.MouseState.Y);
                var stageContext = _stagePageBase._stageContext;
                var cpu = stageContext.Cpu;
                if (input.PrevMouseState.LeftButton == ButtonState.Pressed && input.MouseState.LeftButton == ButtonState.Released)
                {
                    _stagePageBase.Game.Components.Remove(this);
                    var hit = HitTest(input.MouseState.X, input.MouseState.Y);
                    // A drop outside every slot discards the drag. A drop on a slot puts a new op
                    // of the button's type at that index through SetAt.
                    if (hit != -1)
                    {
                        
                        cpu.SetAt(hit, cpu.CreateOp(_opBtn.OpType));
                    }
                    return new RootInputHandler(_stagePageBase);

                }

                if (input.IsGestureAvailable)
                {
                    foreach (GestureSample gesture in input.Gestures)
                    {
                        switch (gesture.GestureType)
                        {
                            default:
                                break;

                        }
                    }
                }
                return this;
            }
            internal int HitTest(float x, float y)
            {
                var cpu = _stagePageBase._stageContext.Cpu;
                // Only indexes below cpu.Ops.Count can be hit, using the same grid positions as
                // DrawCpu.
                for (int i = 0; i < cpu.Ops.Count; i++)
                {
                    Vector2 position = _stagePageBase.GetOpPosition(i);
                    Vector2 frameSize = new Vector2(32, 32);
                    position -= frameSize/2;
                    // Subtracting half the frame twice shifts the box by the full 32 px, matching
                    // the draw origin in DrawCpu. Slot i therefore covers the 32 px square that
                    // ends at its grid point.
                    position -= frameSize/2;
                    if (x >= position.X && x < position.X + frameSize.X && y >= position.Y && y < position.Y + frameSize.Y)
                    {
                        return i;
                    }
                }
                return -1;
            }
            #region Game
            public void Initialize()
            {
            }

            public int DrawOrder
            {
                get { return 1000; }
            }

            public bool Visible
            {
                get { return true; }
            }

            public event System.EventHandler<System.EventArgs> DrawOrderChanged;

            public event System.EventHandler<System.EventArgs> VisibleChanged;

            public void Draw(GameTime gameTime)
            {
                Vector2 tempPos = _opBtn.Position;
                // The palette button is moved to the mouse only for this draw and then put back,
                // so its own place in the palette is unchanged.
                _opBtn.Position = _msPos;
                _opBtn.Draw(gameTime);
                _opBtn.Position = tempPos;
            }
            Vector2 _msPos;
            #endregion
        }
    }
}
