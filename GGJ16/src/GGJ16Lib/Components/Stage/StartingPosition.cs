/*
 * Holds only a position, saved and loaded under the "Position" key; Player refers to it as a
 * separate particle through WriteParticle and ReadParticle rather than storing its values.
 */
using Microsoft.Xna.Framework;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Leptons;
using tainicom.Aether.Elementary.Serialization;

namespace GGJ16Lib.Components.Stage
{
    /// <summary>
    /// Where the player stands when a program starts.
    /// </summary>
    public class StartingPosition : IAether, IPosition, IAetherSerialization
    {
        public Vector3 Position { get; set; }

        public void Save(IAetherWriter writer)
        {
            writer.WriteVector3("Position", Position);
        }

        public void Load(IAetherReader reader)
        {
            reader.ReadVector3("Position", out Vector3 position);
            Position = position;
        }
    }
}
