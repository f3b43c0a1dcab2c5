/*
 * Provides the shared base for table behaviors: it holds the engine, tracks an activated flag,
 * raises change and hit events, and persists its scoring and sound settings. Activate fires a
 * one-shot pulse: it sets the flag, plays the optional sound, raises ActivatedChanged and
 * HitScore, then calls Deactivate. The attachment callbacks record whether the behavior sits under
 * a photon or a gluon plasma. Save and Load use matching keys so a saved behavior loads back with
 * the same values.
 */
using System;
using Microsoft.Xna.Framework;
using tainicom.Aether.Elementary.Audio;
using tainicom.Aether.Elementary.Gluon;
using tainicom.Aether.Elementary.Serialization;
using tainicom.Aether.Core;
using tainicom.Aether.Engine;
using tainicom.Aether.Elementary;


namespace TableEngine.StageLibrary
{
    public abstract class BehaviorBase : IActivateable, IDisposable, IGluon, ITickable, IAetherNotify, IAetherSerialization, IInitializable
    {

        /// <summary>
        /// Set by Initialize and null before it, so the table getter and any use of the engine must
        /// come after Initialize.
        /// </summary>
        protected AetherEngine engine;
        
        protected PhotonPlasma PhotonParent;
        protected GluonPlasma GluonParent;

        [Obsolete]
        protected Table table { get { return (Table)engine; } }

        public ISound ActivateSound { get; set; }

        /// <summary>
        /// The constructor and Initialize both set _activated to false, so reinitializing clears
        /// any leftover activation.
        /// </summary>
        protected bool _activated;
        protected bool _initialActiveState;

        public BehaviorBase()
        {
            VibratePower = 0.0f;
            _activated = false;
        }

        public virtual void Initialize(AetherEngine engine)
        {
            this.engine = engine;

            _activated = false;
        }

        public float VibratePower { get; set; }
        public virtual int Score { get; set; }
        
        public int Bonus { get; set; }
        public int IncMultiplier { get; set; }

        public bool InitialActiveState
        {
            get
            {
                return _initialActiveState;
            }
            set
            {
                _initialActiveState = value;
                // The new value is passed to SetActivateState, which does nothing in this base
                // class; an override can apply it.
                this.SetActivateState(_initialActiveState);
            }
        }
		
        public bool Activated
        {
            get { return _activated; }
        }

        public event EventHandler<EventArgs> ActivatedChanged;
        public event EventHandler<EventArgs> HitScore;

        public virtual void Activate()
        {
            // Returns early when already active, so the sound and events do not fire again during
            // one activation.
            if (_activated)
                return;

            _activated = true;
            if (ActivateSound != null)
                this.ActivateSound.Play();

            OnActivatedChanged(EventArgs.Empty);
            this.onHitScore(EventArgs.Empty);
            // With the base Deactivate, this clears the flag and raises ActivatedChanged a second
            // time, so listeners see true and then false within one call.
            this.Deactivate();
        }

        public virtual void Deactivate()
        {
            // Does nothing when already inactive, so no change event is raised.
            if (!_activated)
                return;

            _activated = false;
            OnActivatedChanged(EventArgs.Empty);
        }

        public virtual void SetActivateState(bool activate)
        {
            return;
        }

        protected virtual void OnActivatedChanged(EventArgs e)
        {
            if (ActivatedChanged != null)
                ActivatedChanged(this, e);
        }

        protected virtual void onHitScore(EventArgs e)
        {
            if (HitScore != null)
                HitScore(this, e);
        }

        #region IDisposable Members

        public virtual void Dispose()
        {
        }

        #endregion

        #region ITickable Members

        public virtual void Tick(GameTime gameTime)
        {
            
        }

        #endregion

        #region IGluon Members

        public virtual void OnAttachedTo(IPlasma plasma)
        {
            // PhotonPlasma is tested first, so a plasma that matches both types is stored only as
            // PhotonParent.
            if (plasma is PhotonPlasma)
            {
                PhotonParent = (plasma as PhotonPlasma);
                return;
            }

            if (plasma is GluonPlasma)
            {
                GluonParent = (plasma as GluonPlasma);
            }
        }

        public virtual void OnDettachedFrom(IPlasma plasma)
        {
            // Compares by reference against the stored parents; a plasma that matches neither
            // leaves both unchanged.
            if (plasma == PhotonParent)
            {
                PhotonParent = null;
                return;
            }

            if (plasma == GluonParent)
            {
                GluonParent = null;
                return;
            }
        }
        #endregion

        #region IAetherSerialization Members

        public virtual void Save(IAetherWriter writer)
        {

            writer.WriteParticle("ActivateSound", ActivateSound);
            writer.WriteBoolean("InitialActiveState", _initialActiveState);

            writer.WriteFloat("VibratePower", VibratePower);
                        
            writer.WriteInt32("Score", Score);
            writer.WriteInt32("Bonus", Bonus);
            // IncMultiplier is written under the key BonusMultiplier, and Load reads that same
            // key.
            writer.WriteInt32("BonusMultiplier", IncMultiplier);
        }

        public virtual void Load(IAetherReader reader)
        {
            IAether aether;
            reader.ReadParticle("ActivateSound", out aether);
            ActivateSound = aether as ISound;
            // The field is filled by ref instead of through the InitialActiveState setter, so
            // SetActivateState is not called while loading.
            reader.ReadBoolean("InitialActiveState", ref _initialActiveState);
            

            reader.ReadFloat("VibratePower", out float vibratepower);
            VibratePower = vibratepower;

            reader.ReadInt32("Score", out int score);
            Score = score;
            // The score local is reused as the out target for Bonus and the multiplier.
            reader.ReadInt32("Bonus", out score);
            Bonus = score;
            reader.ReadInt32("BonusMultiplier", out score);
            IncMultiplier = score;
        }

        #endregion
    }
}
