/*
 * Firmware writing workflow: writing to a named device or to one with no device handle, deciding
 * from a FirmwareVersion whether to skip writing, and prompting with a device name and optional
 * version. Both write calls take a message stream and a programming-view service and return bool.
 */
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IWriteFirmwareService
{
    Task<bool> WriteFirmware(Firmware firmware, IMessageStreamOut messageStreamOut,
        IShowProgrammingViewService showProgrammingViewService, string text, IDevice device, string deviceName);

    Task<bool> WriteFirmwareToDeadDevice(Firmware firmware, IMessageStreamOut messageStreamOut,
        IShowProgrammingViewService showProgrammingViewService, string text);

    bool ShowPromptMessage(string deviceName, string? version = null);

    Task<bool> ShouldNotWriteFirmware(FirmwareVersion firmwareVersion, IDevice device, string deviceName);
}
