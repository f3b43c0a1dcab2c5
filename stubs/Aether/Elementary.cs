// Stand-in for the Aether engine's elementary interfaces (tainicom.Aether.Elementary.*), written
// from the calls that TableEngine and the game make; only the members they use are declared.
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using tainicom.Aether.Elementary.Data;
using tainicom.Aether.Elementary.Serialization;
using tainicom.Aether.Engine;

namespace tainicom.Aether.Elementary
{
    /// <summary>Every particle of a stage.</summary>
    public interface IAether { }

    /// <summary>A particle that holds other particles.</summary>
    public interface IPlasma : IAether, IList<IAether> { }

    public interface IInitializable
    {
        void Initialize(AetherEngine engine);
    }

    /// <summary>Told by a plasma when it is added to or removed from it.</summary>
    public interface IAetherNotify
    {
        void OnAttachedTo(IPlasma plasma);
        void OnDettachedFrom(IPlasma plasma);
    }
}

namespace tainicom.Aether.Elementary.Data
{
    public readonly record struct UniqueID(int Value);
}

namespace tainicom.Aether.Elementary.Gluon
{
    public interface ITickable
    {
        void Tick(GameTime gameTime);
    }

    public interface IGluon : IAether, ITickable { }
}

namespace tainicom.Aether.Elementary.Managers
{
    public interface IAetherManager : Gluon.ITickable
    {
        void Initialize(AetherEngine engine);
        void RegisterParticle(UniqueID uid, IAether particle);
    }
}

namespace tainicom.Aether.Elementary.Leptons
{
    public interface IPosition
    {
        Vector3 Position { get; set; }
    }

    /// <summary>A particle with a place and a rotation in the world; the renderer draws it.</summary>
    public interface ILepton : IAether, IPosition
    {
        Quaternion Rotation { get; set; }
    }

    public interface ILocalTransform { }
}

namespace tainicom.Aether.Elementary.Photons
{
    public interface IShaderMatrices
    {
        Matrix View { get; set; }
        Matrix Projection { get; set; }
    }

    public interface IMaterial : IAether { }
}

namespace tainicom.Aether.Elementary.Audio
{
    public interface ISound : IAether
    {
        void Play();
    }
}

namespace tainicom.Aether.Elementary.Cameras
{
    public interface ICamera : IAether
    {
        Vector3 Position { get; set; }
        Vector3 LookAt { get; set; }
        Vector3 Up { get; set; }
        Vector3 Forward { get; }
        Vector3 Left { get; }
        Matrix View { get; }
        Matrix Projection { get; }
        void SetAsCurrent();
    }

    public interface IPerspectiveCamera : ICamera
    {
        float AspectRatio { get; set; }
    }
}

namespace tainicom.Aether.Elementary.Serialization
{
    public interface IAetherSerialization
    {
        void Save(IAetherWriter writer);
        void Load(IAetherReader reader);
    }

    public interface IAetherTypeResolver
    {
        System.Type ResolveType(string typeName);
    }

    public interface IAetherReader
    {
        IAetherTypeResolver TypeResolver { get; set; }
        /// <summary>Reads a whole stage whose root is named rootName into the engine.</summary>
        void Read(string rootName, AetherEngine engine);
        void Close();
        /// <summary>Finds an already read particle by the name stored under key; null for none.</summary>
        void ReadParticle(string key, out IAether particle);
        void ReadBoolean(string key, ref bool value);
        void ReadFloat(string key, out float value);
        void ReadInt32(string key, out int value);
        void ReadVector3(string key, out Vector3 value);
    }

    public interface IAetherWriter
    {
        void WriteParticle(string key, IAether particle);
        void WriteBoolean(string key, bool value);
        void WriteFloat(string key, float value);
        void WriteInt32(string key, int value);
        void WriteVector3(string key, Vector3 value);
    }
}
