/*
 * Disposable programming view that also carries a settable string Content.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSystemFiles;

public interface IFirmwareView : IProgrammingView, IDisposable
{
    public string Content { get; set; }
}
