/*
 * Accepts a variable when VariableTypeCast.Check passes with the stored type first and the
 * variable's type second. A network variable's BitMaskArray is treated as BitFieldU2 beforehand,
 * the same mapping DetermineVariableTypeService uses.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using Owen.General;
using Owen.ProgrammableRelay;

public sealed class ToVariableTypeCastSpecification : ISpecification<BaseVariableInfo>
{
    private readonly VariableType _variableType;

    public ToVariableTypeCastSpecification(VariableType fromType)
    {
        _variableType = fromType;
    }

    public bool IsSatisfied(BaseVariableInfo entity)
    {
        var convertedType = entity is NetworkVariableInfo && entity.TypeVariable == VariableType.BitMaskArray
            ? VariableType.BitFieldU2
            : entity.TypeVariable;

        return VariableTypeCast.Check(_variableType, convertedType);
    }
}
