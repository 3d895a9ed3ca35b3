// Stand-in for the extension modules library's saved model (AQteck.DeviceModules.Models).
namespace AQteck.DeviceModules.Models
{
    /// <summary>
    /// The saved state of an extension module in a slot of the device.
    /// </summary>
    public sealed class DeviceModuleModelSnapshot
    {
        public DeviceModuleModelSnapshot(Guid uniqueId, string hardwareDev, uint slotNumber, Guid[] inputIdentificators,
            Guid[] outputIdentificators, string name, Guid statusVariableUId)
        {
            UniqueId = uniqueId;
            HardwareDev = hardwareDev;
            SlotNumber = slotNumber;
            InputIdentificators = inputIdentificators;
            OutputIdentificators = outputIdentificators;
            Name = name;
            StatusVariableUId = statusVariableUId;
        }

        public Guid UniqueId { get; }

        public string HardwareDev { get; }

        public uint SlotNumber { get; }

        public Guid[] InputIdentificators { get; }

        public Guid[] OutputIdentificators { get; }

        public string Name { get; }

        public Guid StatusVariableUId { get; }
    }
}
