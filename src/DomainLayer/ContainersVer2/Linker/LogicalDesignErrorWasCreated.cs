/*
 * Domain event with no payload; raising it is the whole signal.
 */
using Owen.General;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class LogicalDesignErrorWasCreated : DomainEvent
    {
    }
}
