/*
 * Project state exposing its DrawingDocument and a title string.
 */
namespace ProgramRelayFBD.DomainLayer.Project
{
    public interface IProjectState
    {
        DrawingDocument Document { get; }
        string GetTitle();
    }
}
