/*
 * Carries only OpType.Nop; fills empty slots, and Cpu moves on.
 */
namespace GGJ16.CPU
{
    class OpNop : OpBase
    {
        internal OpNop()
            : base(OpType.Nop)
        {
        }
    }
}
