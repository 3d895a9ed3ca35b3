/*
 * Unpacks the utilities packet of a given version to a path.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IUtilitiesPacketRepository
{
    void Unpack(string utilsPacketVersion, string path);
}
