using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using System;

namespace GGJ16.CPU
{
    /// <summary>
    /// Moves the player one unit towards its facing over Duration.
    /// </summary>
    class OpForward : OpBase
    {
        Player _player;
        float _distance;
        Vector3 _positionA;
        Vector3 _positionB;
        internal OpForward(Player player)
            : this(player, OpType.Forward, 1)
        {
        }
        protected OpForward(Player player, OpType opType, float distance)
            : base(opType)
        {
            _player = player;
            _distance = distance;
        }
        internal override void Update(GameTime gameTime)
        {
            // As in OpTurnLeft, the start is taken at the first tick after Reset.
            if (elapsed == TimeSpan.Zero)
            {
                _positionA = _player.Position;
                _positionB = _positionA + _player.Facing * _distance;
            }
            base.Update(gameTime);
            var progress = (float)(elapsed.TotalSeconds / Duration.TotalSeconds);
            _player.Position = Completed ? _positionB : Vector3.Lerp(_positionA, _positionB, progress);
        }
    }
}
