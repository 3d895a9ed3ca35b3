/*
 * A reference from a complex container that exposes only its reference action.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;
public interface IReferenceFromComplexContainer
{
    ReferenceAction ReferenceAction { get; }
    
}
