/*
 * Accepts a variable that has at least one VariableReferenceFromContainer reference with the
 * Reading action; references of other kinds or with other actions are ignored.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using System.Linq;

using Owen.General;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

internal sealed class ReadingExternalReferenceFromSimpleContainer : ISpecification<BaseVariableInfo>
{
    public bool IsSatisfied(BaseVariableInfo entity) =>
        entity.GetReferences()
        .OfType<VariableReferenceFromContainer>()
        .Any(item => item.ReferenceAction == ReferenceAction.Reading);
}
