/*
 * Defines instruction kinds with fixed integer codes: no-op, movement, call and return.
 */
using Xna = Microsoft.Xna.Framework;

namespace GGJ16.CPU
{
    public enum OpType
    {
        Nop = 0,

        Forward = 1,
        Backward = 2,
        TurnLeft = 3,
        TurnRight = 4,

        Call = 5,
        Return = 6
    }
}
