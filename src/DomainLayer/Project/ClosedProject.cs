/*
 * Project state for when nothing is open: one shared instance whose title is only the product name
 * and which has no document.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class ClosedProject : IProjectState
{

    public static ClosedProject Instance { get; } = new ClosedProject();

    private ClosedProject()
    {
    }

    public DrawingDocument Document => throw new System.NotSupportedException();

    public string GetTitle()
    {
        return Application.ProductName;
    }
}
