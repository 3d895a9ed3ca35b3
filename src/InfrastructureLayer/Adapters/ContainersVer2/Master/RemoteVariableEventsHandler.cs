/*
 * Receives events from the command processor and forwards each remote-variable change to the
 * update service, passing the new value together with the variable and device ids carried by the
 * event.
 */
using CommandProcessor;
using MasterModbus.Messages.Events;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class RemoteVariableEventsHandler : IEventHandler
{
    private readonly IUpdateRemoteVariableService _updateRemoteVariableService;

    public RemoteVariableEventsHandler(IUpdateRemoteVariableService updateRemoteVariableService)
    {
        _updateRemoteVariableService = updateRemoteVariableService;
    }

    public void Handle(Event @event)
    {
        try
        {
            // Casting to dynamic picks the When overload matching the event's runtime type. An
            // event with no matching overload makes the binder throw RuntimeBinderException, which
            // is swallowed so unrelated events are ignored; other exceptions from the service are
            // not caught here.
            When((dynamic)@event);
        }
        catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
        {
        }
    }

    private void When(VariableNameChangedEvent ev)
    {
        _updateRemoteVariableService.UpdateName(ev.Name, ev.VariableUniqueId, ev.DeviceUniqueId);
    }

    private void When(VariableByChangingChangedEvent ev)
    {
        _updateRemoteVariableService.UpdateByChanging(ev.ByChanging, ev.VariableUniqueId, ev.DeviceUniqueId);
    }

    private void When(VariablePollingPeriodChangedEvent ev)
    {
        _updateRemoteVariableService.UpdatePeriod(ev.Period, ev.VariableUniqueId, ev.DeviceUniqueId);
    }

    private void When(VariableAsCommandChangedEvent ev)
    {
        _updateRemoteVariableService.UpdateVariableAsCommand(ev.OldValue, ev.NewValue, ev.VariableUniqueId, ev.DeviceUniqueId);
    }

    private void When(VariableCommentChangedEvent ev)
    {
        _updateRemoteVariableService.UpdateComment(ev.Comment, ev.VariableUniqueId, ev.DeviceUniqueId);
    }
}
