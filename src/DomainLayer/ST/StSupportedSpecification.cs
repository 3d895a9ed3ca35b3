/*
 * Singleton specification that accepts a device description exactly when its StSupported flag is
 * set; the private constructor makes Instance the only object.
 */
namespace ProgramRelayFBD.DomainLayer.ST;

using Owen.General;
using Owen.ProgrammableRelay;

public sealed class StSupportedSpecification : ISpecification<DeviceDescription>
{
    private StSupportedSpecification()
    {
    }

    public static ISpecification<DeviceDescription> Instance { get; }
        = new StSupportedSpecification();

    public bool IsSatisfied(DeviceDescription deviceDescription) =>
        deviceDescription.StSupported;
}
