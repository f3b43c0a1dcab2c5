// Stand-in for the Aether engine (tainicom.Aether.Engine, .Engine.Data, .MonoGame): particles,
// their names, the managers that tick them, and a plain renderer that draws each photon as a box.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Data;
using tainicom.Aether.Elementary.Leptons;
using tainicom.Aether.Elementary.Managers;
using tainicom.Aether.Elementary.Photons;
using tainicom.Aether.MonoGame;

namespace tainicom.Aether.Engine
{
    public class AetherContext { }

    public class AetherEngine
    {
        readonly Dictionary<UniqueID, IAether> _particles = new Dictionary<UniqueID, IAether>();
        readonly Dictionary<string, IAether> _names = new Dictionary<string, IAether>();

        public AetherContext Context { get; private set; }
        public List<IAetherManager> Managers { get; } = new List<IAetherManager>();
        public PhotonsManager PhotonsMgr { get; private set; }
        public ICollection<IAether> Values { get { return _particles.Values; } }

        public AetherEngine(AetherContext context)
        {
            Context = context;
            CreateManagers();
        }

        protected virtual void CreateManagers()
        {
            PhotonsMgr = new PhotonsManager();
            Managers.Add(PhotonsMgr);
            PhotonsMgr.Initialize(this);
        }

        /// <summary>Gives the particle an id and hands it to every manager of its type.</summary>
        public void RegisterParticle(IAether particle)
        {
            var uid = new UniqueID(_particles.Count + 1);
            _particles.Add(uid, particle);
            foreach (var manager in Managers)
                manager.RegisterParticle(uid, particle);
        }

        public void SetParticleName(IAether particle, string name)
        {
            _names[name] = particle;
        }

        internal string GetParticleName(IAether particle)
        {
            return _names.FirstOrDefault(pair => pair.Value == particle).Key;
        }

        public IAether this[string name] { get { return _names[name]; } }

        public bool ContainsName(string name)
        {
            return _names.ContainsKey(name);
        }

        public void Tick(GameTime gameTime)
        {
            foreach (var manager in Managers)
                manager.Tick(gameTime);
        }

        public void Render(GameTime gameTime)
        {
            PhotonsMgr.Render(((AetherContextMG)Context).Device);
        }
    }

    /// <summary>Keeps the registered particles of type T in Root.</summary>
    public abstract class BaseManager<T> : IAetherManager where T : class
    {
        public string Name { get; private set; }
        public List<T> Root { get; } = new List<T>();
        protected AetherEngine engine;

        protected BaseManager(string name)
        {
            Name = name;
        }

        public virtual void Initialize(AetherEngine engine)
        {
            this.engine = engine;
        }

        public virtual void Tick(GameTime gameTime) { }

        public void RegisterParticle(UniqueID uid, IAether particle)
        {
            if (particle is T)
                OnRegisterParticle(uid, particle);
        }

        protected virtual void OnRegisterParticle(UniqueID uid, IAether particle)
        {
            Root.Add((T)particle);
        }

        protected virtual void OnUnregisterParticle(UniqueID uid, IAether particle)
        {
            Root.Remove((T)particle);
        }
    }

    /// <summary>Holds the View and Projection that the photons are drawn with.</summary>
    public class ShaderMatrices : IShaderMatrices
    {
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
    }

    /// <summary>
    /// The renderer's stand-in: each photon (a lepton, with a position and a rotation) is drawn as
    /// a box twice as long along its local Left axis, its corners coloured so that a turn shows.
    /// </summary>
    public class PhotonsManager : BaseManager<ILepton>
    {
        // The six faces, each as the corners a, b, c, d of two triangles a-b-c and b-d-c.
        static readonly short[] BoxFaces = { 0, 2, 4, 6, 1, 3, 5, 7, 0, 1, 4, 5, 2, 3, 6, 7, 0, 1, 2, 3, 4, 5, 6, 7 };
        static readonly short[] BoxIndices = Enumerable.Range(0, 6).SelectMany(f => new[] { 0, 1, 2, 1, 3, 2 }.Select(k => BoxFaces[f * 4 + k])).ToArray();
        readonly VertexPositionColor[] _corners = new VertexPositionColor[8];
        BasicEffect _effect;

        public IShaderMatrices DefaultWalker { get; } = new ShaderMatrices();

        public PhotonsManager() : base("Photons")
        {
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1);
                _corners[i] = new VertexPositionColor(corner * 2 - Vector3.One, new Color(corner));
            }
        }

        internal void Render(GraphicsDevice device)
        {
            foreach (var photon in Root)
            {
                if (_effect == null)
                    _effect = new BasicEffect(device) { VertexColorEnabled = true };
                device.DepthStencilState = DepthStencilState.Default;
                device.RasterizerState = RasterizerState.CullNone;
                _effect.View = DefaultWalker.View;
                _effect.Projection = DefaultWalker.Projection;
                _effect.World = Matrix.CreateScale(0.4f, 0.2f, 0.2f) * Matrix.CreateFromQuaternion(photon.Rotation) * Matrix.CreateTranslation(photon.Position);
                _effect.CurrentTechnique.Passes[0].Apply();
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, _corners, 0, 8, BoxIndices, 0, 12);
            }
        }
    }
}

namespace tainicom.Aether.Engine.Data
{
    /// <summary>
    /// The list of enabled items. Add enables at once; Enable and Disable are kept until Process,
    /// so the list does not change while it is walked.
    /// </summary>
    public class EnabledList<T> : List<T>
    {
        readonly List<T> _toEnable = new List<T>();
        readonly List<T> _toDisable = new List<T>();

        public void Enable(T item)
        {
            _toDisable.Remove(item);
            _toEnable.Add(item);
        }

        public void Disable(T item)
        {
            _toEnable.Remove(item);
            _toDisable.Add(item);
        }

        public void Process()
        {
            foreach (var item in _toDisable)
                Remove(item);
            foreach (var item in _toEnable)
                if (!Contains(item))
                    Add(item);
            _toEnable.Clear();
            _toDisable.Clear();
        }
    }
}

namespace tainicom.Aether.MonoGame
{
    public class AetherContextMG : Engine.AetherContext
    {
        public GraphicsDevice Device { get; private set; }
        public ContentManager Content { get; private set; }

        public AetherContextMG(GraphicsDevice device, ContentManager content)
        {
            Device = device;
            Content = content;
        }
    }
}
