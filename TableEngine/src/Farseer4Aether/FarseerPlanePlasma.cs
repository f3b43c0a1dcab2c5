/*
 * Holds a plasma's particles and ticks only the enabled ones. Each inserted item also goes into an
 * EnabledList, and removal takes it out of that list before the base collection drops it. Tick
 * calls Process on the list first, then ticks each listed item; Enable and Disable switch items
 * inside that list.
 */
using System.Collections.Generic;



using tainicom.Aether.Engine.Data;
using tainicom.Aether.Core;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Gluon;

namespace Farseer4Aether
{
    public class FarseerPlanePlasma : BasePlasma, ITickable
    {
        private EnabledList<IAether> _enabledParticles;

        public FarseerPlanePlasma()
        {
            _enabledParticles = new EnabledList<IAether>();
        }

        public void Tick(Microsoft.Xna.Framework.GameTime gameTime)
        {
            _enabledParticles.Process();
            // Each listed item must implement IGluon, or the foreach cast throws
            // InvalidCastException.
            foreach (IGluon particle in _enabledParticles)
            {
                particle.Tick(gameTime);
            }
        }

        protected override void InsertItem(int index, IAether item)
        {
            base.InsertItem(index, item);
            _enabledParticles.Add(item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before base.RemoveItem, because after that call the index no longer
            // refers to it.
            IAether item = this[index];
            if (_enabledParticles.Contains(item))
            {
                _enabledParticles.Remove(item);
            }
            base.RemoveItem(index);
        }


        public void Enable(IGluon item)
        {
            _enabledParticles.Enable(item);
        }

        public void Disable(IGluon item)
        {
            _enabledParticles.Disable(item);
        }
    }
}
