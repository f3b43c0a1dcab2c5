/*
 * Exercises a Table engine without a game window: it loads XML and binary stages, names particles,
 * raises activatable events, round-trips saved values, ticks a FarseerPlanePlasma, draws with the
 * current camera and hashes a stage stream. The small classes before the tests implement engine
 * interfaces and only count calls or record what they were given, so the tests can read those
 * counts back. Each test builds its own Table, and stages are loaded from in-memory streams.
 */
using Farseer4Aether;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Text;
using TableEngine;
using TableEngine.Helpers;
using TableEngine.StageLibrary;
using tainicom.Aether.Core.Cameras;
using tainicom.Aether.Core.Serialization;
using tainicom.Aether.Elementary.Audio;
using tainicom.Aether.Elementary.Gluon;
using tainicom.Aether.Elementary.Photons;
using tainicom.Aether.Engine;
using tainicom.Aether.MonoGame;
using tainicom.PageManager;
using Xunit;

// The stage page and these tests share Camera.Current and ScreenInfo.Current.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Exposes the protected engine field so a test can check which engine a loaded particle was
    /// attached to.
    /// </summary>
    public class Behavior : BehaviorBase
    {
        public AetherEngine Engine { get { return engine; } }
    }

    public class Sound : ISound
    {
        public int Plays;
        public void Play() { Plays++; }
    }

    public class Gluon : IGluon
    {
        public int Ticks;
        public void Tick(GameTime gameTime) { Ticks++; }
    }

    /// <summary>
    /// Records the World handed to InitializeBody and adds a new Body to it, so a test can check
    /// that a ball was initialised in its own plane's world.
    /// </summary>
    public class Ball : IFarseerBody
    {
        public World InitializedIn;
        public Body Body { get; set; }
        public float AngularDamping { get; set; }
        public float Friction { get; set; }
        public float Restitution { get; set; }
        public float LinearDamping { get; set; }
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public void InitializeBody(World world) { InitializedIn = world; world.AddBody(Body = new Body()); }
    }

    public class TableTests
    {
        /// <summary>
        /// Bumper1 refers to Sound1 by name, and BonusMultiplier is read into IncMultiplier; the
        /// root element name matters, as the Throws check below shows.
        /// </summary>
        const string Stage = @"<EatherEngine>
  <Particle Type='Tests.Sound' Name='Sound1' />
  <Particle Type='Tests.Behavior' Name='Bumper1'>
    <ActivateSound>Sound1</ActivateSound><InitialActiveState>true</InitialActiveState><VibratePower>0.5</VibratePower>
    <Score>100</Score><Bonus>7</Bonus><BonusMultiplier>2</BonusMultiplier>
  </Particle>
</EatherEngine>";

        static Table NewTable()
        {
            return new Table(new AetherContextMG(null, null));
        }

        static Table LoadStage(string stage)
        {
            var table = NewTable();
            table.LoadAetherStage(new MemoryStream(Encoding.UTF8.GetBytes(stage)));
            return table;
        }

        static void AssertValues(Behavior behavior)
        {
            // Comparing boxed objects also checks the types: 0.5f must be a float and the rest
            // ints.
            Assert.Equal(new object[] { true, 0.5f, 100, 7, 2 },
                new object[] { behavior.InitialActiveState, behavior.VibratePower, behavior.Score, behavior.Bonus, behavior.IncMultiplier });
        }

        [Fact]
        public void LoadAetherStage_CreatesNamesInitializesAndReadsValues()
        {
            var table = LoadStage(Stage);

            var behavior = Assert.IsType<Behavior>(table["Bumper1"]);
            Assert.Same(table["Sound1"], behavior.ActivateSound);
            Assert.Null(table["Bumper2"]);
            Assert.Same(table, behavior.Engine);
            AssertValues(behavior);

            // A Ball nested in a FarseerPlane must become the plane's only child, with its body
            // the only body in that plane's World.
            var plane = Assert.Single(LoadStage(Stage.Replace("</EatherEngine>",
                "<Particle Type='Farseer4Aether.FarseerPlane' Name='Plane1'><Particle Type='Tests.Ball' Name='Ball1' /></Particle></EatherEngine>")).FarseerPlaneMgr.Root);
            var ball = (Ball)Assert.Single(plane);
            Assert.Same(plane.World, ball.InitializedIn);
            Assert.Same(ball.Body, Assert.Single(plane.World.BodyList));

            Assert.Throws<InvalidDataException>(() => LoadStage(Stage.Replace("EatherEngine", "AetherEngine")));
        }

        [Fact]
        public void LoadAetherBinaryStage_ReadsValuesAndInitializesBodiesInTheirPlane()
        {
            // The layout is a header string and a top-level count of 2, then each entry as its
            // type's full name and its name. Bumper1 is followed by its saved values and a 0, and
            // Plane1 by a 1 and the nested Ball1 entry with its own 0; the assertions show the
            // reader takes these integers as the number of nested entries.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            var saved = new Behavior { InitialActiveState = true, VibratePower = 0.5f, Score = 100, Bonus = 7, IncMultiplier = 2 };
            writer.Write("EatherEngine");
            writer.Write(2);
            writer.Write(typeof(Behavior).FullName); writer.Write("Bumper1");
            saved.Save(new AetherBinaryWriter(NewTable(), writer));
            writer.Write(0);
            writer.Write(typeof(FarseerPlane).FullName); writer.Write("Plane1");
            writer.Write(1);
            writer.Write(typeof(Ball).FullName); writer.Write("Ball1");
            writer.Write(0);
            stream.Position = 0;

            var table = NewTable();
            table.LoadAetherBinaryStage(stream);

            AssertValues((Behavior)table["Bumper1"]);
            var plane = Assert.Single(table.FarseerPlaneMgr.Root);
            Assert.Same(table["Plane1"], plane);
            Assert.Same(table["Ball1"], Assert.Single(plane));
            Assert.Same(plane.World, ((Ball)table["Ball1"]).InitializedIn);
        }

        [Fact]
        public void SetDefaultName_TakesTheLowestFreeCounter()
        {
            var table = NewTable();
            // The names are taken by Sound objects, showing the counter looks only at names and
            // not at the type of particle.
            table.SetParticleName(new Sound(), "Ball1");
            table.SetParticleName(new Sound(), "Ball2");
            var ball = new Sound();

            table.SetDefaultName(ball, "Ball");

            Assert.Same(ball, table["Ball3"]);
        }

        [Fact]
        public void Activatables_AreManagedAndRaiseTheirEvents()
        {
            var table = LoadStage(Stage);
            var behavior = (Behavior)table["Bumper1"];
            Assert.Contains(behavior, table.ActivatableMgr.Root);
            int changed = 0, hits = 0;
            EventHandler<EventArgs> onChanged = (s, e) => changed++;
            behavior.HitScore += (s, e) => hits++;

            table.ActivatableMgr.Listen(behavior, onChanged);
            behavior.Activate();
            behavior.Deactivate();
            // Activate and Deactivate each raise the change event, but only Activate scores a hit
            // and plays the sound.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { changed, hits, ((Sound)table["Sound1"]).Plays });

            table.ActivatableMgr.Unlisten(behavior, onChanged);
            behavior.Activate();
            Assert.Equal(2, changed);
        }

        [Fact]
        public void Save_WritesTheKeysThatLoadReads()
        {
            var table = LoadStage(Stage);
            var saved = (Behavior)table["Bumper1"];
            var stream = new MemoryStream();
            saved.Save(new AetherBinaryWriter(table, new BinaryWriter(stream)));
            stream.Position = 0;

            var loaded = new Behavior();
            // The reader resolves ActivateSound by name through the same table, so it gets the
            // same Sound instance.
            loaded.Load(new AetherBinaryReader(table, stream));

            AssertValues(loaded);
            Assert.Same(saved.ActivateSound, loaded.ActivateSound);
        }

        [Fact]
        public void FarseerPlanePlasma_TicksTheEnabledParticles()
        {
            var plasma = new FarseerPlanePlasma();
            var kept = new Gluon();
            var disabled = new Gluon();
            var removed = new Gluon();
            plasma.Add(kept);
            plasma.Add(disabled);
            plasma.Add(removed);
            plasma.Tick(new GameTime());

            plasma.Disable(disabled);
            plasma.Remove(removed);
            plasma.Tick(new GameTime());

            // The first tick reaches all three; after that the disabled particle is kept but
            // skipped, and the removed one is gone.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { kept.Ticks, disabled.Ticks, removed.Ticks });
            Assert.DoesNotContain(removed, plasma);
        }

        [Fact]
        public void Draw_HandsTheCurrentCameraToTheDefaultWalker()
        {
            var table = NewTable();
            var camera = new PerspectiveCamera { Position = new Vector3(0, 5, 8) };
            camera.SetAsCurrent();
            // Both statics are set first, since Draw reads the current camera and screen.
            ScreenInfo.Current = new ScreenInfo(1280, 720);

            table.Draw(new GameTime());

            var walker = (IShaderMatrices)table.PhotonsMgr.DefaultWalker;
            Assert.Equal(camera.View, walker.View);
            Assert.Equal(camera.Projection, walker.Projection);
        }

        [Fact]
        public void Hash_OfAStreamMatchesItsTextAndRewindsIt()
        {
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(Stage));
            var loader = new Table.StageLoader(NewTable(), stream, null);

            // Hashing the stream must read it through yet leave it at position 0, so the loader
            // can still read the whole stage afterwards.
            Assert.Equal(Hash.ComputeHash(Stage), Hash.ComputeHash(stream));
            Assert.Equal(0, stream.Position);
            Assert.True(loader.Load() && loader.Finished);
        }
    }
}
