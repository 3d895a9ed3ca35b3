/*
 * Generic specification matching any variable with at least one reference of type TReference or a
 * subclass of it; a variable without references never matches.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    internal sealed class VariableWithReferenceOfTypeSpecification<TReference> : ISpecification<BaseVariableInfo> where TReference : BaseReferenceToVariableDescriptor
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            var references = entity.GetReferences().ToList();

            return references.OfType<TReference>().Any();
        }
    }
}
