/*
 * Drives a Stage03Page inside a real Game1 and checks what it does through its Cpu, its player
 * particle and the pixels it draws. The constructor runs frames until the page manager has given a
 * page VisibleFocus, which happens once its LoadContent returns true, and then takes that single
 * page. Tests call the page's HandleInput, Update and Draw directly with input and times they
 * build themselves. Mouse keeps the last MouseState in _mouse, so each call passes the previous
 * one as PrevMouseState, just as PageManager.Update does. xUnit makes a new instance, and so a new
 * game, for each test, and Dispose disposes that game.
 */
using GGJ16;
using GGJ16.CPU;
using GGJ16.Pages.Menus;
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Linq;
using tainicom.PageManager;
using tainicom.PageManager.Enums;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the game in a window (under Xvfb in CI) and plays its stage page with made input.
    /// </summary>
    public class StagePageTests : IDisposable
    {
        /// <summary>
        /// Slot is the pixel pitch between neighbouring tiles and between neighbouring slots, TileY
        /// is the row of the tiles, and RunX is the column of the four buttons that the tests click
        /// at y 40 (Clear), 90 (Run), 140 (Stop) and 190 (Exit).
        /// </summary>
        const int Slot = 40, TileY = 36, RunX = 1165;
        readonly Game1 _game = new Game1();
        readonly PageManager _pageManager;
        readonly Stage03Page _page;
        readonly Cpu _cpu;
        readonly Player _player;
        /// <summary>
        /// Starts as default, with the button released at (0, 0), so the first Mouse call sees a
        /// release before it.
        /// </summary>
        MouseState _mouse;

        public StagePageTests()
        {
            _pageManager = _game.Components.OfType<PageManager>().Single();
            // The loop stops after ten frames at most; if no page has focus by then, the cast or
            // Single below throws and the test fails in setup.
            for (int frame = 0; frame < 10 && !_pageManager.Pages.Any(p => p.TransitionState == EnumTransitionState.VisibleFocus); frame++)
                _game.RunOneFrame();
            _page = (Stage03Page)_pageManager.Pages.Single();
            _cpu = _page.StageContext.Cpu;
            // The engine looks particles up by name, and this cast fails if Player1 is not a
            // Player.
            _player = (Player)_page.StageContext.Engine["Player1"];
        }

        public void Dispose()
        {
            _game.Dispose();
        }

        /// <summary>
        /// One tile per OpType value, left to right: a value of 2 gives 756 + 40 * 2 = 836.
        /// </summary>
        static int TileX(OpType op) { return 756 + Slot * (int)op; }
        /// <summary>
        /// Slots run in rows of eight, so slot 9 is column 1 of row 1, at (800, 152).
        /// </summary>
        static Point SlotCentre(int i) { return new Point(760 + Slot * (i % 8), 112 + Slot * (i / 8)); }

        /// <summary>
        /// This calls the page directly and bypasses PageManager.Update, so a held drag gives no
        /// FreeDrag here; tests pass gestures in explicitly, as Drag builds them.
        /// </summary>
        void Mouse(Point at, ButtonState left, params GestureSample[] gestures)
        {
            var input = new InputState { PrevMouseState = _mouse, MouseState = _mouse = new MouseState(at.X, at.Y, 0, left, 0, 0, 0, 0) };
            input.Gestures.AddRange(gestures);
            _page.HandleInput(input);
        }

        /// <summary>
        /// A press and a release at the same point, in two input frames.
        /// </summary>
        void Click(int x, int y)
        {
            Mouse(new Point(x, y), ButtonState.Pressed);
            Mouse(new Point(x, y), ButtonState.Released);
        }

        /// <summary>
        /// A drag and drop in three frames: press on the tile, move to the slot still pressed, then
        /// release there.
        /// </summary>
        void Drop(OpType op, int slot)
        {
            Mouse(new Point(TileX(op), TileY), ButtonState.Pressed);
            Mouse(SlotCentre(slot), ButtonState.Pressed);
            Mouse(SlotCentre(slot), ButtonState.Released);
        }

        /// <summary>
        /// Total time stays zero, so the page sees only the elapsed seconds.
        /// </summary>
        void Tick(double seconds)
        {
            _page.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        }

        /// <summary>
        /// Clearing to black first means any pixel the page does not draw reads as Black; the array
        /// size assumes a 1280 by 720 back buffer.
        /// </summary>
        Color[] Frame()
        {
            _game.GraphicsDevice.Clear(Color.Black);
            _page.Draw(new GameTime());
            var pixels = new Color[1280 * 720];
            _game.GraphicsDevice.GetBackBufferData(pixels);
            return pixels;
        }

        /// <summary>
        /// Row-major: (3, 2) is index 2 * 1280 + 3 = 2563.
        /// </summary>
        static Color At(Color[] frame, Point p) { return frame[p.Y * 1280 + p.X]; }

        [Fact]
        public void Start_ShowsTheStageWithThePlayerTheTilesTheSlotsAndTheButtons()
        {
            var frame = Frame();

            // Walks the left 720 by 720 square: i = 721 is row 1, column 1, index 1281.
            Assert.Contains(Enumerable.Range(0, 720 * 720), i => frame[i / 720 * 1280 + i % 720] != Color.Black);
            Assert.All(Enum.GetValues<OpType>(), op => Assert.Equal(Color.Blue, At(frame, new Point(TileX(op), TileY))));
            Assert.All(Enumerable.Range(0, 16), i => Assert.Equal(Color.Green, At(frame, SlotCentre(i))));
            Assert.All(new[] { 40, 90, 140, 190 }, y => Assert.Equal(Color.Blue, At(frame, new Point(RunX, y))));
        }

        [Fact]
        public void DragTile_PutsItsOpInTheSlotUnderTheDrop()
        {
            Drop(OpType.Forward, 3);
            Assert.Equal(OpType.Forward, _cpu.Ops[3].OpType);

            Mouse(new Point(TileX(OpType.Call), TileY), ButtonState.Pressed);
            // Released away from every slot, so the Call tile is dropped nowhere and only the
            // earlier Forward stays.
            Mouse(new Point(1000, 400), ButtonState.Released);
            Assert.Equal(new[] { OpType.Forward }, _cpu.Ops.Select(o => o.OpType).Where(t => t != OpType.Nop));
        }

        [Fact]
        public void Run_StepsThroughTheProgramAndMovesThePlayer()
        {
            Drop(OpType.Forward, 0);
            Drop(OpType.TurnLeft, 1);
            Drop(OpType.Call, 2);
            Drop(OpType.TurnRight, 3);
            Drop(OpType.Backward, 8);
            Drop(OpType.Return, 9);
            Click(RunX, 90);
            Assert.Equal(Color.Red, At(Frame(), SlotCentre(0)));

            Tick(0.25);
            Assert.Equal(new Vector3(-0.5f, 0, 0), _player.Position);
            Tick(0.25);
            Tick(0.5);
            Assert.Equal(Player.OrientationEnum.Back, _player.Orientation);
            // Ten more half-second steps, recording the instruction pointer after each one.
            var slots = Enumerable.Range(0, 10).Select(_ => { Tick(0.5); return _cpu.IP; }).ToArray();

            // Call goes to slot 8 and Return back after it; a Return with no Call ends the run.
            Assert.Equal(new[] { 8, 9, 3, 4, 5, 6, 7, 8, 9, 9 }, slots);
            Assert.False(_cpu.Running);
            Assert.Equal(new Vector3(0, 0, -1), _player.Position);
            Assert.Equal(Player.OrientationEnum.Left, _player.Orientation);
        }

        [Fact]
        public void Run_EndsAfterTheLastSlot()
        {
            // With every slot a Nop, the run takes one half-second step per slot: it is still
            // running after 15 steps and stops at the 16th.
            Click(RunX, 90);
            for (int i = 0; i < 15; i++)
                Tick(0.5);
            Assert.True(_cpu.Running);
            Tick(0.5);
            Assert.False(_cpu.Running);
        }

        [Fact]
        public void Stop_EndsTheRunAndPutsThePlayerBackOnItsStart()
        {
            Drop(OpType.TurnRight, 0);
            Drop(OpType.Forward, 1);
            Click(RunX, 90);
            Tick(0.5);
            Tick(0.75);

            // Stop in the middle of the run has to reset position and rotation but leave the
            // program in its slots.
            Click(RunX, 140);

            Assert.False(_cpu.Running);
            Assert.Equal(_player.StartingPosition.Position, _player.Position);
            Assert.Equal(Quaternion.Identity, _player.Rotation);
            Assert.Equal(OpType.TurnRight, _cpu.Ops[0].OpType);
        }

        [Fact]
        public void Clear_StopsAndPutsANopInEverySlot()
        {
            Drop(OpType.TurnRight, 0);
            Click(RunX, 90);
            Tick(0.5);

            Click(RunX, 40);

            Assert.False(_cpu.Running);
            // The orientation the TurnRight left is expected to stay, since only the program is
            // cleared here.
            Assert.Equal(Player.OrientationEnum.Left, _player.Orientation);
            Assert.All(_cpu.Ops, op => Assert.Equal(OpType.Nop, op.OpType));
        }

        [Fact]
        public void Exit_RemovesThePageAndEndsTheGame()
        {
            bool exited = false;
            _game.Exiting += (s, e) => exited = true;

            Click(RunX, 190);
            // One frame lets the page manager act on the removal and the game raise Exiting.
            _game.RunOneFrame();

            Assert.Empty(_pageManager.Pages);
            Assert.True(exited);
        }

        [Fact]
        public void DragInTheStage_OrbitsTheCameraWithinItsPitchLimits()
        {
            var camera = _page.StageContext.Camera;
            var distance = camera.Position.Length();
            Mouse(new Point(300, 300), ButtonState.Pressed);
            // A horizontal drag of a quarter of the screen width must keep both the distance and
            // the height, 6, while moving the camera off its start at (4, 6, 8).
            Mouse(new Point(300, 300), ButtonState.Pressed, Drag(1280 / 4, 0));

            Assert.Equal(distance, camera.Position.Length(), 3);
            Assert.Equal(6, camera.Position.Y, 3);
            Assert.NotEqual(new Vector3(4, 6, 8), camera.Position);

            // The dot of Forward with Down grows as the camera looks further down; forty 36-pixel
            // drags each way push it against both pitch limits.
            float lowest = 1, highest = 0;
            foreach (var dy in new[] { 36, -36 })
                for (int i = 0; i < 40; i++)
                {
                    Mouse(new Point(300, 300), ButtonState.Pressed, Drag(0, dy));
                    var down = Vector3.Dot(camera.Forward, Vector3.Down);
                    lowest = Math.Min(lowest, down);
                    highest = Math.Max(highest, down);
                }
            Assert.InRange(lowest, 0.3f, 0.45f);
            Assert.InRange(highest, 0.85f, 0.95f);
            Assert.Equal(distance, camera.Position.Length(), 3);
        }

        /// <summary>
        /// Only Delta is set, because that is the one field the page's drag handling is fed from
        /// the mouse.
        /// </summary>
        static GestureSample Drag(float dx, float dy)
        {
            return new GestureSample(GestureType.FreeDrag, TimeSpan.Zero, Vector2.Zero, Vector2.Zero, new Vector2(dx, dy), Vector2.Zero);
        }
    }
}
