/*
 * Domain event naming an element that does not fit the device, with a message; only this assembly
 * can create it.
 */
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.Events;

public sealed class ElementNotCompatibleWithDeviceEvent : DomainEvent
{
    public string Message { get; }
    public Element Element { get; }

    internal ElementNotCompatibleWithDeviceEvent(Element element, string message)
    {
        Message = message;
        Element = element;
    }
}
