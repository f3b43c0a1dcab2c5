/*
 * Carries only OpType.Call; Cpu's Update makes the jump itself.
 */
namespace GGJ16.CPU
{
    class OpCall : OpBase
    {
        internal OpCall()
            : base(OpType.Call)
        {
        }
    }
}
