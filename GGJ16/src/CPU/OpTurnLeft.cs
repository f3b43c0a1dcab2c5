/*
 * Animates a quarter turn to the player's left. On its first frame the op records the player's
 * current facing and rotation, then picks a target facing and rotation. Each frame it blends
 * between the two by the base class's progress. The new Orientation is committed only when the op
 * completes, so the facing stays at its old value during the animation.
 */
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using System;

namespace GGJ16.CPU
{
    class OpTurnLeft : OpBase
    {
        Player _player;
        Player.OrientationEnum _orientationA;
        Player.OrientationEnum _orientationB;
        Quaternion _rotationA;
        Quaternion _rotationB;
        internal OpTurnLeft(Player player)
            : base(OpType.TurnLeft)
        {
            _player = player;
        }
        internal override void Reset()
        {
            base.Reset();
        }
        internal override void Update(GameTime gameTime)
        {
            // elapsed is zero only on the first Update after construction or Reset. This means the
            // start pose is captured once per run, before base.Update advances the clock.
            if (elapsed == TimeSpan.Zero)
            {
                _orientationA = _player.Orientation;
                _rotationA = _player.Rotation;
                // Each facing maps to a fixed target angle about Vector3.Up. For example, Front
                // turns to Left with 2π, and Back turns to Right with π.
                switch (_player.Orientation)
                {
                    case Player.OrientationEnum.Left:
                         _orientationB = Player.OrientationEnum.Back;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                        break;
                    case Player.OrientationEnum.Front:
                        _orientationB = Player.OrientationEnum.Left;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.TwoPi);
                        break;
                    case Player.OrientationEnum.Right:
                        _orientationB = Player.OrientationEnum.Front;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(270));
                        break;
                    case Player.OrientationEnum.Back:
                        _orientationB = Player.OrientationEnum.Right;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up,MathHelper.Pi);
                        break;
                }
            }
            base.Update(gameTime);
            // Progress runs from 0 to 1 because the base clamps elapsed. At 0.25 s of 0.5 s it is
            // 0.5, which gives a rotation halfway between the two quaternions.
            var progress = (float)(elapsed.TotalSeconds / Duration.TotalSeconds);
            _player.Rotation = Quaternion.Lerp(_rotationA, _rotationB, progress);
            if (Completed)
            {
                // The player's facing changes only here, once the rotation has reached its target.
                _player.Orientation = _orientationB;
            }
        }
    }
}
