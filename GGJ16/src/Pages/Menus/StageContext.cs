using GGJ16.CPU;
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;

namespace GGJ16.Pages.Menus
{
    /// <summary>
    /// A MapContext with the stage's number and the CPU that runs the player's program.
    /// </summary>
    internal class StageContext : MapContext
    {
        int _slots;
        Cpu _cpu;

        public int StageNumber { get; private set; }

        /// <summary>
        /// Made on first use, which comes after LoadStage, since its ops move the stage's Player1.
        /// </summary>
        public Cpu Cpu
        {
            get
            {
                if (_cpu == null)
                    _cpu = new Cpu((Player)Engine["Player1"], _slots);
                return _cpu;
            }
        }

        public StageContext(Game game, int stageNumber, string stageFilename, int slots)
            : base(game, stageFilename)
        {
            StageNumber = stageNumber;
            _slots = slots;
        }
    }
}
