/*
 * Matches a variable that has at least one container reference whose ReferenceAction equals the
 * one given at construction.
 */
using System.Linq;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.SchemeModels;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications
{
    public sealed class VariableWithReferenceFromSimpleContainer : ISpecification<BaseVariableInfo>
    {
        private readonly ReferenceAction _referenceAction;

        public VariableWithReferenceFromSimpleContainer(ReferenceAction referenceAction)
        {
            _referenceAction = referenceAction;
        }

        public bool IsSatisfied(BaseVariableInfo entity)
        {
            // OfType ignores references of other types, so a variable with no container references
            // never matches.
            return entity.GetReferences().OfType<VariableReferenceFromContainer>().
                Any(item => item.ReferenceAction == _referenceAction);
        }
    }
}
