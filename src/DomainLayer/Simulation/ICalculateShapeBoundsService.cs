/*
 * Computes an NRectangleF for a ShapeValue from a text.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public interface ICalculateShapeBoundsService
    {
        NRectangleF CalculateByText(string text, ShapeValue pinShape);
    }
}
