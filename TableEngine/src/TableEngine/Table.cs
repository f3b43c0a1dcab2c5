/*
 * Builds the game table on top of AetherEngine. CreateManagers adds a Farseer plane manager and an
 * activatable manager after the base managers, and Draw passes the current camera's view and
 * orientation-adjusted projection to the default photon walker before rendering. After an XML or
 * binary stage is read, every loaded IInitializable particle is initialized with this table, and
 * each Farseer body in every plane gets its physics body set up in that plane's World.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using tainicom.Aether.Engine;
using tainicom.Aether.Elementary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using tainicom.Aether.Elementary.Photons;
using tainicom.Aether.Elementary.Cameras;
using tainicom.PageManager;
using tainicom.Aether.Core.Cameras;
using tainicom.Aether.Core.Serialization;
using Farseer4Aether;
using TableEngine.Managers;
using tainicom.Aether.Core;
using System.Security.Cryptography;
using tainicom.Aether.Elementary.Serialization;
using TableEngine.StageLibrary;
using tainicom.Aether.MonoGame;
using tainicom.Aether.Elementary.Gluon;
using tainicom.Aether.Engine.Data;
using tainicom.Aether.Elementary.Managers;
using tainicom.Aether.Elementary.Data;

namespace TableEngine
{
    /// <summary>
    /// This class is the Aether table.
    /// </summary>
    public class Table : AetherEngine, IDrawable
    {
        public ActivatableManager ActivatableMgr;
        public FarseerPlaneManager FarseerPlaneMgr;
        public bool EditMode;
        public bool Paused;
        /// <summary>
        /// Created once in the constructor; callers share this single generator.
        /// </summary>
        public Random Random;
        public Vector3 CameraShake;

        /// <summary>
        /// Initializes a new instance of the Table class.
        /// </summary>
        /// <param name="context">The context.</param>        
        public Table(AetherContext context) : base (context)
        {   
            Random = new Random();
        }

        /// <summary>
        /// CreateManagers steping.
        /// </summary>
        protected override void CreateManagers()
        {
            //add the farseer managers
            base.CreateManagers();

            // Both managers follow the same order: construct, add to Managers, then Initialize
            // with this table. The stage loaders later walk FarseerPlaneMgr.Root, so this must
            // have run before any stage is loaded.
            FarseerPlaneMgr = new Farseer4Aether.FarseerPlaneManager(); 
            Managers.Add(FarseerPlaneMgr);
            FarseerPlaneMgr.Initialize(this);

            ActivatableMgr = new ActivatableManager();
            Managers.Add(ActivatableMgr);
            ActivatableMgr.Initialize(this);
        }

        [Obsolete("This should be replaced by Tick(...)")]
        /// <summary>
        /// Steping.
        /// </summary>
        public virtual void Step(float elapsedSeconds)
        {
        }

        public virtual void DrawRenderTargets(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
            // The walker is cast to IShaderMatrices, so the default walker must implement it; the
            // projection goes through the screen's orientation transform before Render draws the
            // scene.
            var walker = PhotonsMgr.DefaultWalker;
            var camera = Camera.Current;
            ((IShaderMatrices)walker).View = camera.View;
            ((IShaderMatrices)walker).Projection = ScreenInfo.Current.OrientationProjection( camera.Projection );

            Render(gameTime);         
        }

        #region IDrawable
        public int DrawOrder
        {
            get { throw new NotImplementedException(); }
        }

        public bool Visible
        {
            get { throw new NotImplementedException(); }
        }

        public event EventHandler<EventArgs> DrawOrderChanged;
        public event EventHandler<EventArgs> VisibleChanged;
        #endregion

        public GraphicsDevice GraphicsDevice
        {
            // Valid only when the engine was built with an AetherContextMG; any other context
            // makes this cast throw InvalidCastException.
            get { return ((AetherContextMG)Context).Device; }
        }

        public ContentManager Content
        {
            get { return ((AetherContextMG)Context).Content; }
        }

        #region Aether Stage loader
        public void LoadAetherStage(Stream stream)
        {
            // Uses DefaultTypeResolver; call the two-argument overload to resolve stage types
            // differently.
            LoadAetherStage(stream, new DefaultTypeResolver());
        }

        public void LoadAetherStage(Stream stream, IAetherTypeResolver typeResolver)
        {
            Stopwatch s = new Stopwatch();

            s.Restart();

            IAetherReader reader = new AetherXMLReader(this, stream);

            reader.TypeResolver = typeResolver;

            // The finally block closes the reader even when Read throws, and the exception then
            // propagates before any particle is initialized.
            try
            {
                reader.Read("EatherEngine", this);
            }
            finally
            {
                reader.Close();
            }


            s.Stop();

            // Values is copied into an array first, so the loop walks a fixed snapshot even if an
            // Initialize call adds or removes particles.
            IAether[] particles = new IAether[Values.Count];
            Values.CopyTo(particles, 0);
            foreach (IAether particle in particles)
            {
                IInitializable initializable = particle as IInitializable;
                if (initializable != null)
                {
                    initializable.Initialize(this);
                }
            }

            foreach (FarseerPlane fp in FarseerPlaneMgr.Root)
            {
                foreach (IAether particle in fp)
                {
                    IFarseerBody farseerBody = particle as IFarseerBody;
                    if (farseerBody != null)
                    {
                        // A body is set up only if it has none yet or its body is not in this
                        // plane's World. After InitializeBody, the body is added only when it is
                        // still missing from BodyList, so it is never added twice.
                        if (farseerBody.Body == null || !fp.World.BodyList.Contains(farseerBody.Body))
                        {
                            farseerBody.InitializeBody(fp.World);
                            if (!fp.World.BodyList.Contains(farseerBody.Body))
                                fp.World.AddBody(farseerBody.Body);
                        }                        
                    }
                }
            }
        }

		public void LoadAetherBinaryStage(Stream stream)
		{
			Stopwatch s = new Stopwatch();

			s.Restart();
			
			IAetherReader reader = new AetherBinaryReader(this, stream);
			reader.TypeResolver = new DefaultTypeResolver();

			try
			{
				reader.Read("EatherEngine", this);
			}
			finally
			{
				reader.Close();
			}

			
			s.Stop();
			
            IAether[] particles = new IAether[Values.Count];
			Values.CopyTo(particles, 0);
			foreach (IAether particle in particles)
			{
				IInitializable initializable = particle as IInitializable;
				if (initializable != null)
		        {
					initializable.Initialize(this);
		        }
			}

            // Unlike the XML loader, InitializeBody runs for every body, with no check against the
            // World's BodyList and no AddBody call here.
            foreach(FarseerPlane fp in FarseerPlaneMgr.Root)
            {
                foreach (IAether particle in fp)
                {
                    IFarseerBody farseerBody = particle as IFarseerBody;
                    if (farseerBody != null)
                    {
                        farseerBody.InitializeBody(fp.World);
                    }
                }
            }
		}

        /// <summary>
        /// Walks a plasma depth first: each particle is initialized, and when it is itself a
        /// plasma, its children are handled before the next sibling. A null plasma ends that
        /// branch.
        /// </summary>
        private void InitializePlasmaParticles(IPlasma plasma)
        {
            if (plasma == null)
                return;

            foreach (IAether particle in plasma)
            {
                IInitializable initializable = particle as IInitializable;
                if (initializable != null)
                {
                    initializable.Initialize(this);
                }

                if (particle is IPlasma)
                {
                    this.InitializePlasmaParticles(particle as IPlasma);
                }

            }
        }

        /// <summary>
        /// Same depth-first walk as InitializePlasmaParticles, registering each particle, including
        /// those in nested plasmas.
        /// </summary>
        private void RegisterPlasmaParticles(IPlasma plasma)
        {
            if (plasma == null)
                return;

            foreach (IAether particle in plasma)
            {
                RegisterParticle(particle);

                if (particle is IPlasma)
                {
                    this.RegisterPlasmaParticles(particle as IPlasma);
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks ContainsName first and returns null for an unknown name instead of reading
        /// base[name].
        /// </summary>
        public IAether this [string name]
        {
            get
            {
                if (ContainsName(name))
                    return base[name];

                return null;
            }
        }

        public bool ContainsName(string name)
        {
            if (base.ContainsName(name))
                return true;

            return false;
        }

        public void SetDefaultName(IAether particle, string name)
        {
            //Search for an available new name
            int counter;
            // The loop body is empty: counter starts at 1 and rises until name + counter is free,
            // so a number is always appended. With "Ball1" and "Ball2" taken, "Ball" gives counter
            // 3 and the name "Ball3".
            for (counter = 1; ContainsName(name + counter) ; counter++) ;
            name = name + counter;

            SetParticleName(particle, name);
        }

        /// <summary>
        /// This is the Aether stage loader.
        /// </summary>
        public class StageLoader
        {
            protected Table table;
            protected Stream stream;

            //Security
            byte[] validHash;

            protected Collection<ICamera> camerasCollection;
            protected Collection<IMaterial> materials;
            protected Collection<BehaviorBase> bc;

            protected IEnumerator<IAether> componentEnumerator;
            protected int progress;
            public bool Finished { get; protected set; }


            public StageLoader(Table table, Stream stream, byte[] validHash)
            {
                // Starts with progress 0 and Finished false; nothing is read until Load is called.
                this.table = table;
                this.stream = stream;
                this.validHash = validHash;
                progress = 0;
                this.Finished = false;
            }

            /// <summary>
            /// Call this method to step the stageloader.
            /// </summary>
            public virtual bool Load()
            {
                // This base Load finishes in a single call: it marks the loader finished and
                // returns true without reading the stream.
                this.Finished = true;
                
                return true;
            }
        }
    }
}
