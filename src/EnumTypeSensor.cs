/*
 * Sensor types, each with a resource description key. Current is 11 and Voltage is 14 explicitly,
 * so these numbers must stay unchanged.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay.Attributes;

namespace ProgramRelayFBD
{
    public enum EnumTypeSensor
    {
        /// <summary>
        /// Resistance has the implicit value 0. It carries eleven DeviceBrowsable attributes, each
        /// naming a device value with IsNegative set to true.
        /// </summary>
        [MyDescription("String556")]
        [DeviceBrowsable(DevValue = "PR120a", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100EA1", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100EA2", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100EA3", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100EA4", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100FA1", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100FA2", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100FA3", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR100FA4", IsNegative = true)]
        [DeviceBrowsable(DevValue = "PR120ac", IsNegative = true)]
        [DeviceBrowsable(DevValue = "AUTOMAT", IsNegative = true)]
        Resistance,
        [MyDescription("String306")]
        Current = 11,
        [MyDescription("String305")]
        Voltage = 14
    }
}
