/*
 * Flat, serializable copy of one RS-485 variable snapshot: its name, type, register position and
 * count, bit number, read and write functions, links to its control variables, and owning device.
 * From is the only conversion here, and it stores enums as ints and keeps Guid references as they
 * are. Turning a stored model back into a snapshot is left to ProjectSettingTranslator.
 */
using System;
using AQteck.InterfaceRs485.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public class Rs485VariableStoreModel
    {
        public Guid UniqueId { get; init; }

        public string Name { get; init; }

        public int DataType { get; init; }

        public uint Register { get; init; }

        /// <summary>
        /// Stored as an int even though Register is unsigned, as the snapshot gives them.
        /// </summary>
        public int RegisterCount { get; init; }

        public uint BitNumber { get; init; }

        public int ReadFunction { get; init; }

        public int WriteFunction { get; init; }

        /// <summary>
        /// These Guids point to other variables by id, so restoring a variable depends on those ids
        /// still resolving in the loaded project.
        /// </summary>
        public Guid StartReadingVariable { get; init; }

        public Guid StartWritingVariable { get; init; }

        public Guid RwStatusVariable { get; init; }

        public string Comment { get; init; }

        public Guid OwnerDeviceId { get; init; }

        /// <summary>
        /// Nullable, so a missing value stays null rather than becoming false.
        /// </summary>
        public bool? WritedVariableToChanged { get; init; }

        internal static Rs485VariableStoreModel From(Rs485VariableSnapshot snapshot)
        {
            return new Rs485VariableStoreModel
            {
                UniqueId = snapshot.UniqueId,
                Name = snapshot.Name,
                DataType = (int)snapshot.DataType,
                Register = snapshot.Register,
                RegisterCount = snapshot.RegisterCount,
                BitNumber = snapshot.BitNumber,
                ReadFunction = (int)snapshot.ReadFunction,
                WriteFunction = (int)snapshot.WriteFunction,
                StartReadingVariable = snapshot.StartReadingVariable,
                StartWritingVariable = snapshot.StartWritingVariable,
                RwStatusVariable = snapshot.RwStatusVariable,
                Comment = snapshot.Comment,
                OwnerDeviceId = snapshot.OwnerDevice,
                WritedVariableToChanged = snapshot.WritedVariableToChanged,
            };
        }
    }
}
