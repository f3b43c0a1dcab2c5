/*
 * Turns the player a quarter turn clockwise: Left becomes Front, Front becomes Right, Right
 * becomes Back, Back becomes Left. On the first tick of a run it records the current facing and
 * rotation and picks a fixed target yaw. Each Update then blends the rotation toward that target
 * by the fraction of Duration elapsed, and the new facing is set only on completion.
 */
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using System;

namespace GGJ16.CPU
{
    class OpTurnRight : OpBase
    {
        Player _player;
        Player.OrientationEnum _orientationA;
        Player.OrientationEnum _orientationB;
        Quaternion _rotationA;
        Quaternion _rotationB;
        internal OpTurnRight(Player player)
            : base(OpType.TurnRight)
        {
            _player = player;
        }
        internal override void Reset()
        {
            base.Reset();
        }
        internal override void Update(GameTime gameTime)
        {
            if (elapsed == TimeSpan.Zero)
            {
                _orientationA = _player.Orientation;
                _rotationA = _player.Rotation;
                // A facing outside these four cases keeps the targets left by the previous run.
                switch (_player.Orientation)
                {
                    // Each facing gets the same target yaw that OpTurnLeft gives it, so left and
                    // right turns that end on one facing end on one pose.
                    case Player.OrientationEnum.Left:
                        _orientationB = Player.OrientationEnum.Front;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(270));
                        break;
                    case Player.OrientationEnum.Front:
                        _orientationB = Player.OrientationEnum.Right;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.Pi);
                        break;
                    case Player.OrientationEnum.Right:
                        _orientationB = Player.OrientationEnum.Back;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.PiOver2);
                        break;
                    case Player.OrientationEnum.Back:
                        _orientationB = Player.OrientationEnum.Left;
                        _rotationB = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.TwoPi);
                        break;
                }
            }
            base.Update(gameTime);
            var progress = (float)(elapsed.TotalSeconds / Duration.TotalSeconds);
            _player.Rotation = Quaternion.Lerp(_rotationA, _rotationB, progress);
            if (Completed)
            {
                _player.Orientation = _orientationB;
            }
        }
    }
}
