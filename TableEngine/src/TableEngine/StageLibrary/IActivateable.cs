/*
 * Defines the contract for elements that switch on and off and report score, bonus and multiplier.
 */
using System;
using tainicom.Aether.Elementary;

namespace TableEngine.StageLibrary
{
    public interface IActivateable : IAether
    {
        bool Activated { get; }
        bool InitialActiveState { get; set; }
        float VibratePower { get; set; }
        void Activate();
        void Deactivate();
        void SetActivateState(bool activate);
        /// <summary>
        /// State changes and hits are separate events, so listeners can subscribe to either one.
        /// </summary>
        event EventHandler<EventArgs> ActivatedChanged;
        event EventHandler<EventArgs> HitScore;
        int Score { get; }
        int Bonus { get; }
        int IncMultiplier { get; }
    }
}
