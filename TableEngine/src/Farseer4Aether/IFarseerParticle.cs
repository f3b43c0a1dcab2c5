using tainicom.Aether.Elementary;

namespace Farseer4Aether
{
    /// <summary>
    /// Base of every particle that lives in a FarseerPlane.
    /// </summary>
    public interface IFarseerParticle : IAether
    {
    }
}
