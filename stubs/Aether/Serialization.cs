// Stand-in for the Aether engine's stage readers and writer (tainicom.Aether.Core.Serialization).
// A stage is a root named by the caller holding particles, each with its type's full name, its
// name, the values its Load reads and the particles nested in it. The XML form:
//   <EatherEngine>
//     <Particle Type="Full.Type.Name" Name="Player1"><Position>0 0 0</Position></Particle>
//   </EatherEngine>
// The binary form holds the same through BinaryWriter: the root's name, then for each level the
// count of particles and for each its type, its name, its values as key and value, and its level.
using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Serialization;
using tainicom.Aether.Engine;

namespace tainicom.Aether.Core.Serialization
{
    /// <summary>Finds a type by its full name among the loaded assemblies.</summary>
    public class DefaultTypeResolver : IAetherTypeResolver
    {
        public Type ResolveType(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException(typeName);
        }
    }

    public abstract class AetherReader
    {
        protected AetherEngine engine;
        public IAetherTypeResolver TypeResolver { get; set; }

        protected AetherReader(AetherEngine engine)
        {
            this.engine = engine;
        }

        protected static void CheckRoot(string found, string rootName)
        {
            if (found != rootName)
                throw new InvalidDataException("The stage's root is " + found + ", not " + rootName);
        }

        /// <summary>Creates the particle, lets it load its values, registers and names it, and puts it in its plasma.</summary>
        protected IAether CreateParticle(string typeName, string name, IPlasma plasma)
        {
            var particle = (IAether)Activator.CreateInstance(TypeResolver.ResolveType(typeName));
            (particle as IAetherSerialization)?.Load((IAetherReader)this);
            engine.RegisterParticle(particle);
            engine.SetParticleName(particle, name);
            plasma?.Add(particle);
            return particle;
        }

        protected IAether FindParticle(string name)
        {
            return name.Length == 0 ? null : engine[name];
        }
    }

    public class AetherXMLReader : AetherReader, IAetherReader
    {
        readonly Stream _stream;
        XElement _particle;

        public AetherXMLReader(AetherEngine engine, Stream stream) : base(engine)
        {
            _stream = stream;
        }

        public void Read(string rootName, AetherEngine engine)
        {
            var root = XDocument.Load(_stream).Root;
            CheckRoot(root.Name.LocalName, rootName);
            ReadParticles(root, null);
        }

        void ReadParticles(XElement parent, IPlasma plasma)
        {
            foreach (var element in parent.Elements("Particle"))
            {
                _particle = element;
                var particle = CreateParticle((string)element.Attribute("Type"), (string)element.Attribute("Name"), plasma);
                ReadParticles(element, particle as IPlasma);
            }
        }

        string Value(string key)
        {
            var element = _particle.Element(key) ?? throw new InvalidDataException(key + " is missing");
            return element.Value.Trim();
        }

        float Float(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        public void Close() { _stream.Close(); }
        public void ReadParticle(string key, out IAether particle) { particle = FindParticle(Value(key)); }
        public void ReadBoolean(string key, ref bool value) { value = bool.Parse(Value(key)); }
        public void ReadFloat(string key, out float value) { value = Float(Value(key)); }
        public void ReadInt32(string key, out int value) { value = int.Parse(Value(key), CultureInfo.InvariantCulture); }

        public void ReadVector3(string key, out Vector3 value)
        {
            var v = Value(key).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Float).ToArray();
            value = new Vector3(v[0], v[1], v[2]);
        }
    }

    public class AetherBinaryReader : AetherReader, IAetherReader
    {
        readonly BinaryReader _reader;

        public AetherBinaryReader(AetherEngine engine, Stream stream) : base(engine)
        {
            _reader = new BinaryReader(stream);
        }

        public void Read(string rootName, AetherEngine engine)
        {
            CheckRoot(_reader.ReadString(), rootName);
            ReadParticles(null);
        }

        void ReadParticles(IPlasma plasma)
        {
            for (int count = _reader.ReadInt32(); count > 0; count--)
            {
                var particle = CreateParticle(_reader.ReadString(), _reader.ReadString(), plasma);
                ReadParticles(particle as IPlasma);
            }
        }

        BinaryReader Key(string key)
        {
            string found = _reader.ReadString();
            if (found != key)
                throw new InvalidDataException("Expected " + key + ", found " + found);
            return _reader;
        }

        public void Close() { _reader.Close(); }
        public void ReadParticle(string key, out IAether particle) { particle = FindParticle(Key(key).ReadString()); }
        public void ReadBoolean(string key, ref bool value) { value = Key(key).ReadBoolean(); }
        public void ReadFloat(string key, out float value) { value = Key(key).ReadSingle(); }
        public void ReadInt32(string key, out int value) { value = Key(key).ReadInt32(); }

        public void ReadVector3(string key, out Vector3 value)
        {
            var reader = Key(key);
            value = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
        }
    }

    /// <summary>Writes a particle's values in the binary form that AetherBinaryReader reads.</summary>
    public class AetherBinaryWriter : IAetherWriter
    {
        readonly AetherEngine _engine;
        readonly BinaryWriter _writer;

        public AetherBinaryWriter(AetherEngine engine, BinaryWriter writer)
        {
            _engine = engine;
            _writer = writer;
        }

        BinaryWriter Key(string key)
        {
            _writer.Write(key);
            return _writer;
        }

        public void WriteParticle(string key, IAether particle) { Key(key).Write(particle == null ? "" : _engine.GetParticleName(particle)); }
        public void WriteBoolean(string key, bool value) { Key(key).Write(value); }
        public void WriteFloat(string key, float value) { Key(key).Write(value); }
        public void WriteInt32(string key, int value) { Key(key).Write(value); }

        public void WriteVector3(string key, Vector3 value)
        {
            Key(key).Write(value.X);
            _writer.Write(value.Y);
            _writer.Write(value.Z);
        }
    }
}
