/*
 * Decides whether a project saved by a given application version may be opened: a newer version
 * throws, and a different major or minor version raises a domain event.
 */
using Owen.General;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using System;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class CanOpenProjectService
{
    public void CanOpenByVersion(Version openedDocumentVersion, Version currentVersion)
    {
        if (openedDocumentVersion > currentVersion)
        {
            throw new NotSupportedException(string.Format(Resources.String221, openedDocumentVersion));
        }

        // Build and revision are ignored: 2.3.1 opened by 2.3.5 raises nothing, while 2.2.9 raises
        // the event.
        if (openedDocumentVersion.Major != currentVersion.Major ||
            openedDocumentVersion.Minor != currentVersion.Minor)
        {
            DomainEvents.Raise(new ProjectWasSavedInLowerVersionOfApplicationEvent(openedDocumentVersion));
        }
    }
}
