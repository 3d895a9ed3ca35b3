/*
 * Accepts variables owned by the project document whose Guid is given. The check uses
 * object.Equals, so a null owner never matches.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

using System;

using Owen.General;

internal sealed class VariableBelongsToProjectDocumentSpecification : ISpecification<BaseVariableInfo>
{
    private readonly Guid _projectDocumentUniqueId;

    public VariableBelongsToProjectDocumentSpecification(Guid projectDocumentUniqueId)
    {
        _projectDocumentUniqueId = projectDocumentUniqueId;
    }

    public bool IsSatisfied(BaseVariableInfo entity) =>
        object.Equals(entity.OwnerUniqueId, _projectDocumentUniqueId);
}
