/*
 * Accepts variables whose UniqueId is among the Guids given at construction. ToArray takes them
 * once, so later changes to the source sequence have no effect; each check is a linear search.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using System;
using System.Collections.Generic;
using System.Linq;

using Owen.General;

internal sealed class CopingVariableSpecification : ISpecification<BaseVariableInfo>
{
    private readonly Guid[] _copiedVariables;
    
    public CopingVariableSpecification(IEnumerable<Guid> copiedVariables)
    {
        _copiedVariables = copiedVariables.ToArray();
    }
    
    public bool IsSatisfied(BaseVariableInfo entity) => _copiedVariables.Contains(entity.UniqueId);
}
