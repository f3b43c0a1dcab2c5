using GGJ16.CPU;
using Microsoft.Xna.Framework;

namespace GGJ16.Stages
{
    /// <summary>
    /// A tile that the player drags into the program strip.
    /// </summary>
    class OpBtn : Btn
    {
        public OpType OpType { get; private set; }

        public OpBtn(Game game, OpType opType, string assetName, float x, float y)
            : base(game, assetName, x, y)
        {
            OpType = opType;
        }
    }
}
