using GGJ16Lib.Components.Stage;

namespace GGJ16.CPU
{
    /// <summary>
    /// Moves the player one unit away from its facing over Duration.
    /// </summary>
    class OpBackward : OpForward
    {
        internal OpBackward(Player player)
            : base(player, OpType.Backward, -1)
        {
        }
    }
}
