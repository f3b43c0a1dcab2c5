/*
 * Base for a timed program step. Each op lasts a fixed half second. Update adds frame time until
 * that duration is reached, then clamps the clock and marks the op completed. Reset rewinds the op
 * so it can play again. TextureFactory picks the icon drawn for its OpType.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace GGJ16.CPU
{
    public  class OpBase
    {
        public OpType OpType { get; private set; }
        public bool Completed { get; private set; }
        public TimeSpan Duration { get; private set; }
        protected OpBase(OpType opType)
        {
            OpType = opType;
            Completed = false;
            // Every op lasts 0.5 s. Subclasses compare elapsed against this value to get their
            // progress.
            Duration = TimeSpan.FromSeconds(0.5f);
        }
        internal Texture2D TextureFactory(ContentManager content)
        {
            // Each listed OpType loads the asset of the same name under Ops. Any other value
            // returns null.
            switch (OpType)
            {
                case OpType.Nop:
                    return content.Load<Texture2D>("Ops/Nop");
                case OpType.Forward:
                    return content.Load<Texture2D>("Ops/Forward");
                case OpType.Backward:
                    return content.Load<Texture2D>("Ops/Backward");
                case OpType.TurnLeft:
                    return content.Load<Texture2D>("Ops/TurnLeft");
                case OpType.TurnRight:
                    return content.Load<Texture2D>("Ops/TurnRight");
                case OpType.Call:
                    return content.Load<Texture2D>("Ops/Call");
                case OpType.Return:
                    return content.Load<Texture2D>("Ops/Return");
                default:
                    return null;
            }
        }
        internal virtual void Reset()
        {
            Completed = false;
            elapsed = TimeSpan.Zero;
        }
        public TimeSpan elapsed;
        internal virtual void Update(GameTime gameTime)
        {
            elapsed +=  gameTime.ElapsedGameTime;
            // The clamp keeps elapsed/Duration at most 1. For example, 0.3 s plus a 0.3 s frame
            // becomes 0.5 s, not 0.6 s.
            if (elapsed >= Duration)
            {
                elapsed = Duration;
                Completed = true;
            }
        }
    }
}
