/*
 * Serializes a device description to a JSON string with Newtonsoft.Json, leaving out every
 * property whose value is null.
 */
using Newtonsoft.Json;
using Owen.ProgrammableRelay;
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    internal sealed class DeviceDescriptionTranslator
    {
        internal static string ConvertTo(DeviceDescription deviceDescription)
            => JsonConvert.SerializeObject(deviceDescription,
                new JsonSerializerSettings {NullValueHandling = NullValueHandling.Ignore});
    }
}
