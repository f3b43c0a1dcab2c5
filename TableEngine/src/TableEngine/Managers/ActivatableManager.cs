/*
 * Manages IActivateable particles under the name "Activatables": registering a particle adds it to
 * Root, unregistering removes it, and Tick does nothing. Listen and Unlisten attach and detach a
 * handler on a source's ActivatedChanged event.
 */
using System;
using tainicom.Aether.Elementary;

using tainicom.Aether.Engine;
using TableEngine.StageLibrary;

namespace TableEngine.Managers
{
    public class ActivatableManager : BaseManager<IActivateable>
    {

        public ActivatableManager() :
            base("Activatables")
        {
        }


        public override void Tick(Microsoft.Xna.Framework.GameTime gameTime)
        {      
        }

        protected override void OnRegisterParticle(tainicom.Aether.Elementary.Data.UniqueID uid, tainicom.Aether.Elementary.IAether particle)
        {
            IActivateable activateable = particle as IActivateable;
            this.Root.Add(activateable);
        }

        protected override void OnUnregisterParticle(tainicom.Aether.Elementary.Data.UniqueID uid, tainicom.Aether.Elementary.IAether particle)
        {
            IActivateable activateable = particle as IActivateable;
            this.Root.Remove(activateable);
        }

        /// <summary>
        /// Subscribing the same handler twice makes it run twice per event; each Unlisten removes
        /// only one subscription.
        /// </summary>
        public void Listen(IActivateable source, EventHandler<EventArgs> target)
        {
            source.ActivatedChanged += target;
        }

        public void Unlisten(IActivateable source, EventHandler<EventArgs> target)
        {
            source.ActivatedChanged -= target;
        }
    }
}
