/*
 * Data-free domain event, raised when summed master request counts exceed the device limit.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class AllowedRequestCountWasExceededEvent : DomainEvent
    {
        internal AllowedRequestCountWasExceededEvent()
        {
        }
    }
}
