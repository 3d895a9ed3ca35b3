/*
 * Serializable form of an RS-485 interface: its slot, line settings, protocol, timeout,
 * description and the devices behind it. Its discriminator is 4, which marks it among project
 * setting store models. From turns each line-setting enum into an int and each device into an
 * Rs485DeviceStoreModel through that device's own snapshot. CreateInterfaceSnapshot restores the
 * enums and converts devices back through ProjectSettingTranslator.From.
 */
using System;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay.ModbusDefinitions;
using AQteck.InterfaceRs485;
using AQteck.InterfaceRs485.Models;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public class Rs485InterfaceStoreModel : BaseProjectSettingStoreModel
    {
        public Guid UniqueId { get; init; }

        public uint Version { get; init; }

        /// <summary>
        /// Devices are kept in the same order as the snapshot's Devices sequence.
        /// </summary>
        public Rs485DeviceStoreModel[] DeviceModels { get; init; }

        public string Description { get; init; }

        public string Comment { get; init; }

        public uint SlotNumber { get; init; }

        public int Rs485Mode { get; init; }

        public int Protocol { get; init; }

        public int Speed { get; init; }

        public int StopBitCount { get; init; }

        public int Parity { get; init; }

        public int DataBits { get; init; }

        public uint Timeout { get; init; }

        public override int Discriminator => 4;

        /// <summary>
        /// Every device must be a BaseRs485DeviceModel; Cast throws InvalidCastException while the
        /// array is being built if any device is not.
        /// </summary>
        internal static Rs485InterfaceStoreModel From(Rs485InterfaceSnapshot snapshot)
        {
            return new Rs485InterfaceStoreModel
            {
                UniqueId = snapshot.UniqueId,
                Version = snapshot.Version,
                DeviceModels = snapshot.Devices.Cast<BaseRs485DeviceModel>().Select(item => Rs485DeviceStoreModel.From(item.CreateSnapshot())).ToArray(),
                Comment = snapshot.Comment,
                DataBits = (int)snapshot.DataBits,
                Description = snapshot.Description,
                Parity = (int)snapshot.Parity,
                Protocol = (int)snapshot.Protocol,
                Rs485Mode = (int)snapshot.Rs485Mode,
                SlotNumber = snapshot.SlotNumber,
                Speed = (int)snapshot.Speed,
                StopBitCount = (int)snapshot.StopBitCount,
                Timeout = snapshot.Timeout,
            };
        }

        /// <summary>
        /// Enum.ToObject turns each stored int back into its enum without checking the range, so an
        /// unknown stored value gives an undefined enum member instead of an exception.
        /// </summary>
        public Rs485InterfaceSnapshot CreateInterfaceSnapshot()
        {
            return new Rs485InterfaceSnapshot(
                uniqueId: UniqueId,
                version: Version,
                devices: DeviceModels.Select(ProjectSettingTranslator.From),
                description: Description,
                comment: Comment,
                slotNumber: SlotNumber,
                rs485Mode: (Rs485Mode)Enum.ToObject(typeof(Rs485Mode), Rs485Mode),
                protocol: (Rs485Protocol)Enum.ToObject(typeof(Rs485Protocol), Protocol),
                speed: (Rs485Speed)Enum.ToObject(typeof(Rs485Speed), Speed),
                stopBitCount: (Rs485StopBitsCount)Enum.ToObject(typeof(Rs485StopBitsCount), StopBitCount),
                parity: (Rs485Parity)Enum.ToObject(typeof(Rs485Parity), Parity),
                dataBits: (Rs485DataBits)Enum.ToObject(typeof(Rs485DataBits), DataBits),
                timeout: Timeout,
                isComment: false
            );
        }
    }
}
