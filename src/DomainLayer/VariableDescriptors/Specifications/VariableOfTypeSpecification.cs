/*
 * Generic specification that accepts exactly the variables that are instances of TVariable or of a
 * type derived from it.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using Owen.General;

internal sealed class VariableOfTypeSpecification<TVariable>
    : ISpecification<BaseVariableInfo>
    where TVariable : BaseVariableInfo
{
    public bool IsSatisfied(BaseVariableInfo entity) => entity is TVariable;
}
