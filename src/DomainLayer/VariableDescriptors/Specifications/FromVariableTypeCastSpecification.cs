/*
 * Accepts a variable when VariableTypeCast.Check passes with the variable's own type as the first
 * argument and the constructor's type as the second.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using Owen.General;
using Owen.ProgrammableRelay;

public sealed class FromVariableTypeCastSpecification : ISpecification<BaseVariableInfo>
{
    private readonly VariableType _variableType;

    public FromVariableTypeCastSpecification(VariableType toVariableType)
    {
        _variableType = toVariableType;
    }

    public bool IsSatisfied(BaseVariableInfo entity) => VariableTypeCast.Check(entity.TypeVariable, _variableType);
}
