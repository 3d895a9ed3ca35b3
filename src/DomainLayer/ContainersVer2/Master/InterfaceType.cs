/*
 * Two interface kinds: RS485 with value 0 and Ethernet with value 1.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

public enum InterfaceType
{
    RS485,
    Ethernet
}
