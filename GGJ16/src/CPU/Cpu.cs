/*
 * Steps through a strip of op slots, all Nop at first, as Update is called each frame: the current
 * op is updated until it completes, then its type picks the next slot. Call saves the following
 * slot on a stack and jumps to slot 8; Return resumes at the saved slot or ends the run.
 */
using GGJ16Lib.Components.Stage;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace GGJ16.CPU
{
    /// <summary>
    /// Runs the program in Ops, one op at a time. Call jumps to the first slot of the strip's
    /// second row and Return comes back to the slot after the last Call.
    /// </summary>
    public class Cpu
    {
        /// <summary>
        /// With 8 slots or fewer this is past the end, so a Call ends the run.
        /// </summary>
        const int SubroutineSlot = 8;
        Player _player;
        Stack<int> _returnSlots = new Stack<int>();

        public List<OpBase> Ops { get; private set; }
        public int IP { get; private set; }
        public bool Running { get; private set; }

        public Cpu(Player player, int slots)
        {
            _player = player;
            Ops = new List<OpBase>();
            for (int i = 0; i < slots; i++)
                Ops.Add(new OpNop());
        }

        public OpBase CreateOp(OpType opType)
        {
            switch (opType)
            {
                case OpType.Forward:
                    return new OpForward(_player);
                case OpType.Backward:
                    return new OpBackward(_player);
                case OpType.TurnLeft:
                    return new OpTurnLeft(_player);
                case OpType.TurnRight:
                    return new OpTurnRight(_player);
                case OpType.Call:
                    return new OpCall();
                case OpType.Return:
                    return new OpReturn();
                default:
                    return new OpNop();
            }
        }

        public void SetAt(int i, OpBase op)
        {
            Ops[i] = op;
        }

        public void Run()
        {
            Running = true;
            // MoveTo resets slot 0's op, so a second Run starts it afresh; with no slots the run
            // ends at once.
            MoveTo(0);
        }

        public void Stop()
        {
            Running = false;
            IP = 0;
            _returnSlots.Clear();
        }

        public void Clear()
        {
            for (int i = 0; i < Ops.Count; i++)
                Ops[i] = new OpNop();
        }

        public void Update(GameTime gameTime)
        {
            var op = Ops[IP];
            op.Update(gameTime);
            // An op can span several frames; IP moves only on the frame the op completes.
            if (!op.Completed)
                return;

            switch (op.OpType)
            {
                case OpType.Call:
                    // Example: a Call in slot 2 pushes 3, so the matching Return resumes at slot
                    // 3.
                    _returnSlots.Push(IP + 1);
                    MoveTo(SubroutineSlot);
                    break;
                case OpType.Return:
                    // A Return with no pending Call ends the run.
                    if (_returnSlots.Count == 0)
                        Running = false;
                    else
                        MoveTo(_returnSlots.Pop());
                    break;
                default:
                    MoveTo(IP + 1);
                    break;
            }
        }

        /// <summary>
        /// Past the last slot the run ends.
        /// </summary>
        void MoveTo(int ip)
        {
            if (ip >= Ops.Count)
            {
                Running = false;
                return;
            }
            IP = ip;
            // Reset restarts an op that is reached again, such as a subroutine's ops on a second
            // Call.
            Ops[IP].Reset();
        }
    }
}
