/*
 * Prepares an element for mouse handling and reacts to its double clicks and mouse-down events.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IElementMouseActionService
{
    void InitializeElement(Element element);
    void HandleDoubleClick(Element element, INView drawingView);
    void HandleMouseDown(NMouseEventArgs args);
}
