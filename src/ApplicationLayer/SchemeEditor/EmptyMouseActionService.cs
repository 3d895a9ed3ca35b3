/*
 * Gives elements inert mouse behaviour through a single shared instance. It sets the default
 * cursor, makes itself the element's handler, and ignores every double-click and mouse-down.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using Nevron.Diagram;
using Nevron.GraphicsCore;

using DomainLayer.Interfaces;

public sealed class EmptyMouseActionService : IElementMouseActionService
{
    private EmptyMouseActionService()
    {
    }

    public static IElementMouseActionService Instance { get; } = new EmptyMouseActionService();

    public void InitializeElement(Element element)
    {
        var currentStyle = element.Style;
        // Works on a clone, so the element's previous style object is left unchanged.
        var style = (NStyle)currentStyle.Clone();
        // Creates an interactivity style if the clone has none, so the cursor can always be set.
        if (style.InteractivityStyle is null)
        {
            style.InteractivityStyle = new NInteractivityStyle { Cursor = { Type = CursorType.Default } };
        }
        else
        {
            style.InteractivityStyle.Cursor.Type = CursorType.Default;
        }

        element.Style = style;
        element.MouseActionService = this;
    }

    public void HandleDoubleClick(Element element, INView drawingView)
    {

    }

    public void HandleMouseDown(NMouseEventArgs args)
    {

    }
}
