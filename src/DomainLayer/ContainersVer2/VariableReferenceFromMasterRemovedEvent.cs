/*
 * Domain event carrying the unique id of a variable model whose reference from the master was
 * removed.
 */
using System;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class VariableReferenceFromMasterRemovedEvent : DomainEvent
    {
        public Guid VariableModelUId { get; }

        public string PropertyName { get; private set; }

        public VariableReferenceFromMasterRemovedEvent(Guid variableModelUId)
        {
            VariableModelUId = variableModelUId;
        }
    }
}
