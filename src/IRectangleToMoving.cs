/*
 * Supplies the rectangle used when the element is moved.
 */
using Nevron.GraphicsCore;

namespace ProgramRelayFBD
{
    interface IRectangleToMoving
    {
        NRectangleF GetRectangle();
    }
}
