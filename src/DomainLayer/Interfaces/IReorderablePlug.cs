/*
 * Plug that exposes its Bounds and takes a new index from its position.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IReorderablePlug
    {
        void SetIndexByPosition(int index);
        NRectangleF Bounds { get; }

    }
}
