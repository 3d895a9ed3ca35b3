/*
 * Switches a ShapeValue's background between modified and unmodified looks.
 */
namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public interface IValueShapeBackgroundService
    {
        void SetShapeBackgroundAsModified(ShapeValue shape);
        void SetShapeBackgroundAsUnmodified(ShapeValue shape);
    }
}
