/*
 * Produces a snapshot object of the reference for serialization.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.References;

public interface IExternalReferenceSerializable
{
    object CreateSnapshot();
}
