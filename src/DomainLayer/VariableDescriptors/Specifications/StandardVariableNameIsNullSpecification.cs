/*
 * Accepts only VariableInfo descriptors whose NameVariable is null. Any other descriptor type, and
 * a null entity, gives false.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using Owen.General;
using Owen.ProgrammableRelay;

internal class StandardVariableNameIsNullSpecification : ISpecification<IVariableDescriptor>
{
    public bool IsSatisfied(IVariableDescriptor entity)
    {
        if (entity is not VariableInfo variableInfo)
        {
            return false;
        }
        return variableInfo.NameVariable == null;
    }
}
