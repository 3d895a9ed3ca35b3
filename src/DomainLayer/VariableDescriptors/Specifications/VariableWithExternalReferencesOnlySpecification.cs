/*
 * Matches a variable only when it has at least one reference and every reference is external, so
 * an unreferenced variable does not match.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    internal sealed class VariableWithExternalReferencesOnlySpecification : ISpecification<BaseVariableInfo>
    {
        public bool IsSatisfied(BaseVariableInfo entity)
        {
            var references = entity.GetReferences().ToList();

            return references.Count > 0 && references.All(item => item.IsExternal());
        }
    }
}
