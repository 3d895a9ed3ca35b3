/*
 * Domain event carrying the System.Version of a project; only code in this assembly can create it.
 */
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class ProjectWasSavedInLowerVersionOfApplicationEvent:DomainEvent
{
    public Version ProjectVersion { get; }

    internal ProjectWasSavedInLowerVersionOfApplicationEvent(Version projectVersion)
    {
        ProjectVersion = projectVersion;
    }
}
