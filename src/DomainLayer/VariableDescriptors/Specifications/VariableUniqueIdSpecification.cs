/*
 * Accepts a variable when its UniqueId equals the Guid captured at construction, which turns a
 * variable collection into a lookup by id.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using System;

using Owen.General;

internal sealed class VariableUniqueIdSpecification : ISpecification<BaseVariableInfo>
{
    private readonly Guid _variableUniqueId;

    public VariableUniqueIdSpecification(Guid variableUniqueId)
    {
        _variableUniqueId = variableUniqueId;
    }

    public bool IsSatisfied(BaseVariableInfo entity) => _variableUniqueId.Equals(entity.UniqueId);
}
