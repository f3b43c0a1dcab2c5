/*
 * Keeps the player's position and one of four quarter-turn orientations, from which both the drawn
 * rotation and the unit step direction are looked up in two tables that follow the enum's order.
 * Only Position and the link to its StartingPosition are saved and loaded; Orientation is not, so
 * a loaded player keeps the Left orientation its constructor sets.
 */
using Microsoft.Xna.Framework;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Leptons;
using tainicom.Aether.Elementary.Serialization;

namespace GGJ16Lib.Components.Stage
{
    /// <summary>
    /// The player that the program moves and turns. Setting Orientation puts Rotation at that
    /// orientation's yaw about Vector3.Up, which turns Vector3.Left to Facing.
    /// </summary>
    public class Player : ILepton, IAetherSerialization
    {
        public enum OrientationEnum { Left, Front, Right, Back }

        // Both indexed by OrientationEnum.
        static readonly float[] Yaws = { 0, MathHelper.ToRadians(270), MathHelper.Pi, MathHelper.PiOver2 };
        /// <summary>
        /// Example: Front gives Vector3.Forward, (0, 0, -1), so one forward step lowers Z by 1.
        /// </summary>
        static readonly Vector3[] Facings = { Vector3.Left, Vector3.Forward, Vector3.Right, Vector3.Backward };
        OrientationEnum _orientation;

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public StartingPosition StartingPosition { get; set; }

        public Player()
        {
            // Set through the property, not the field, so Rotation is filled in as well.
            Orientation = OrientationEnum.Left;
        }

        public OrientationEnum Orientation
        {
            get { return _orientation; }
            set
            {
                _orientation = value;
                // Writing Rotation directly later changes neither Orientation nor Facing; only
                // this setter keeps the two in step.
                Rotation = Quaternion.CreateFromAxisAngle(Vector3.Up, Yaws[(int)value]);
            }
        }

        public Vector3 Facing { get { return Facings[(int)_orientation]; } }

        public void Save(IAetherWriter writer)
        {
            writer.WriteVector3("Position", Position);
            writer.WriteParticle("StartingPosition", StartingPosition);
        }

        public void Load(IAetherReader reader)
        {
            reader.ReadVector3("Position", out Vector3 position);
            Position = position;
            // A null particle casts to null, but a particle of another type makes this cast throw.
            reader.ReadParticle("StartingPosition", out IAether startingPosition);
            StartingPosition = (StartingPosition)startingPosition;
        }
    }
}
