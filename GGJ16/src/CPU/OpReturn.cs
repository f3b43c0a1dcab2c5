/*
 * Carries only OpType.Return; Cpu's Update pops the slot or stops.
 */
namespace GGJ16.CPU
{
    class OpReturn : OpBase
    {
        internal OpReturn()
            : base(OpType.Return)
        {
        }
    }
}
