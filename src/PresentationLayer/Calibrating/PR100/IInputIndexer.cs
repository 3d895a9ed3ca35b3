/*
 * Exposes the integer Index of an input.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PR100
{
    internal interface IInputIndexer
    {
        int Index { get; }
    }
}
