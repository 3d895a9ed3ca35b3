using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    /// <summary>
    /// A reference that a complex container only reads through is linked to the logic as a shadow clone of the
    /// variable's node; a simple container's parameter, a screen or the master are linked node to node.
    /// </summary>
    public sealed class UseShadowCloneSpecification : ISpecification<IExternalReferenceToVariable>
    {
        public bool IsSatisfied(IExternalReferenceToVariable reference)
        {
            return reference is IReferenceFromComplexContainer && reference.ReferenceAction == ReferenceAction.Read;
        }
    }
}
