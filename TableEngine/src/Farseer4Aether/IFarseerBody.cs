/*
 * Declares the contract for a particle backed by a Farseer physics Body, exposing its material
 * settings alongside the body.
 */
using Microsoft.Xna.Framework;
using tainicom.Aether.Elementary;
using tainicom.Aether.Elementary.Leptons;
using tainicom.Aether.Elementary.Serialization;
using FarseerPhysics.Dynamics;

namespace Farseer4Aether
{
    public interface IFarseerBody : IFarseerParticle, ILepton, ILocalTransform, IPosition, IAether
    {
        Body Body { get; }
        /// <summary>
        /// Damping, friction and restitution are settable properties beside the read-only Body.
        /// </summary>
        float AngularDamping { get; set; }
        float Friction { get; set; }
        float Restitution { get; set; }
        float LinearDamping { get; set; }
        void InitializeBody(World world);
    }
}
