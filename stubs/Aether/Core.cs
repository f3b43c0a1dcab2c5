// Stand-in for the Aether engine's core particles (tainicom.Aether.Core, .Core.Cameras): plasmas
// and a perspective camera that a stage can hold.
using Microsoft.Xna.Framework;
using System.Collections.ObjectModel;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Cameras;
using tainicom.Aether.Elementary.Serialization;

namespace tainicom.Aether.Core
{
    /// <summary>A plasma tells each IAetherNotify particle when it is added or removed.</summary>
    public class BasePlasma : Collection<IAether>, IPlasma
    {
        protected override void InsertItem(int index, IAether item)
        {
            base.InsertItem(index, item);
            (item as IAetherNotify)?.OnAttachedTo(this);
        }

        protected override void RemoveItem(int index)
        {
            IAether item = this[index];
            base.RemoveItem(index);
            (item as IAetherNotify)?.OnDettachedFrom(this);
        }
    }

    public class PhotonPlasma : BasePlasma { }

    public class GluonPlasma : BasePlasma { }
}

namespace tainicom.Aether.Core.Cameras
{
    public static class Camera
    {
        public static ICamera Current { get; internal set; }
    }

    /// <summary>Looks from Position at LookAt; a stage stores both.</summary>
    public class PerspectiveCamera : IPerspectiveCamera, IAetherSerialization
    {
        public Vector3 Position { get; set; }
        public Vector3 LookAt { get; set; }
        public Vector3 Up { get; set; } = Vector3.Up;
        public float AspectRatio { get; set; } = 1;

        public Vector3 Forward { get { return Vector3.Normalize(LookAt - Position); } }
        public Vector3 Left { get { return Vector3.Normalize(Vector3.Cross(Up, Forward)); } }
        public Matrix View { get { return Matrix.CreateLookAt(Position, LookAt, Up); } }
        public Matrix Projection { get { return Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, AspectRatio, 0.1f, 1000f); } }

        public void SetAsCurrent()
        {
            Camera.Current = this;
        }

        public void Save(IAetherWriter writer)
        {
            writer.WriteVector3("Position", Position);
            writer.WriteVector3("LookAt", LookAt);
        }

        public void Load(IAetherReader reader)
        {
            reader.ReadVector3("Position", out Vector3 position);
            Position = position;
            reader.ReadVector3("LookAt", out Vector3 lookAt);
            LookAt = lookAt;
        }
    }
}
