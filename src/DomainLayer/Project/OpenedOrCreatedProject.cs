/*
 * Project state for an open or newly created project. It holds the drawing document, an optional
 * file name shown in the window title, and a handle for the project-modified event registration
 * that can be set once. Closing disposes that handle and returns the shared closed state.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class OpenedOrCreatedProject : IProjectState
{
    private IDisposable _projectModifiedEventRegistered;

    public IDisposable ProjectModifiedEventRegistered
    {
        get
        {
            return _projectModifiedEventRegistered;
        }
        set
        {
            // The handle can be assigned only once: a second assignment throws, and null is
            // rejected.
            if (_projectModifiedEventRegistered != null)
            {
                throw new InvalidOperationException();
            }
            _projectModifiedEventRegistered = value ?? throw new ArgumentNullException(nameof(value));
        }
    }

    public string FileName { get; set; }

    private OpenedOrCreatedProject(DrawingDocument document)
    {
        Document = document ?? throw new ArgumentNullException(nameof(document));
    }

    public DrawingDocument Document { get; set; }

    public string GetTitle()
    {
        // With file name X the title is the product name followed by " - X"; a new project without
        // a file name shows only the product name.
        return Application.ProductName + (string.IsNullOrEmpty(FileName) ? string.Empty : " - " + FileName);
    }

    public ClosedProject CloseProject()
    {
        // Null-conditional because the handle may never have been assigned.
        _projectModifiedEventRegistered?.Dispose();

        return ClosedProject.Instance;
    }

    public static OpenedOrCreatedProject FromFileName(string fileName, DrawingDocument drawing)
    {
        return new OpenedOrCreatedProject(drawing)
        {
            FileName = fileName
        };
    }

    public static OpenedOrCreatedProject CreateNewProject(DrawingDocument drawing)
    {
        return new OpenedOrCreatedProject(drawing);
    }

}
