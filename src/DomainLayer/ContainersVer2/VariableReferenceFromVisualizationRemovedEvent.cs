/*
 * Domain event carrying the unique id of a target and the unique id of a variable whose reference
 * from visualization was removed.
 */
using System;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class VariableReferenceFromVisualizationRemovedEvent : DomainEvent
    {
        public Guid TargetUniqueId { get; }
        public Guid VariableUniqueId { get; }

        public VariableReferenceFromVisualizationRemovedEvent(Guid targetUniqueId, Guid variableUniqueId)
        {
            TargetUniqueId = targetUniqueId;
            VariableUniqueId = variableUniqueId;
        }
    }
}
