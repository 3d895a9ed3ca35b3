/*
 * Serializable form of one RS-485 device: its address, mode, byte and register order flags,
 * polling settings, status variables, parent link, metadata and the variables it owns. From
 * flattens a device snapshot, turning enums into ints and each owned variable into an
 * Rs485VariableStoreModel. CreateDeviceSnapshot reverses this, turning the ints back into enums
 * and rebuilding the metadata variables inline. The owned variables are converted back through
 * ProjectSettingTranslator.From.
 */
using System;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using AQteck.InterfaceRs485.Models;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    public class Rs485DeviceStoreModel
    {
        public int Version { get; init; }
        public Guid UniqueId { get; init; }

        public uint Address { get; init; }

        public int Rs485Mode { get; init; }

        public bool IsElderRegForward { get; init; }

        public bool IsElderByteForward { get; init; }

        /// <summary>
        /// Holds the device's variables in the same order as the snapshot's Rs485Variables.
        /// </summary>
        public Rs485VariableStoreModel[] VariableModels { get; init; }

        public uint Polling { get; init; }

        public uint TimeOut { get; init; }

        public uint Attempts { get; init; }

        public string Comment { get; init; }

        public Guid StatusVariable { get; init; }

        public Guid EnablePollingVariable { get; init; }

        public Guid ParentModel { get; init; }

        public ComponentMetaDataWithImageStoreModel ComponentMetaDataModel { get; init; }

        public NetworkVariableMetaDataStoreModel[] VariableMetaDataModels { get; init; }

        /// <summary>
        /// Each owned variable is first turned into its own snapshot and then into a store model,
        /// so the stored array is fully separate from the live variable objects.
        /// </summary>
        internal static Rs485DeviceStoreModel From(Rs485DeviceSnapshot snapshot)
        {
            return new Rs485DeviceStoreModel
            {
                Version = snapshot.Version,
                UniqueId = snapshot.UniqueId,
                Rs485Mode = (int)snapshot.Rs485Mode,
                Address = snapshot.Address,
                IsElderByteForward = snapshot.IsElderByteForward,
                IsElderRegForward = snapshot.IsElderRegForward,
                VariableModels = snapshot.Rs485Variables.Select(item => Rs485VariableStoreModel.From(item.CreateSnapshot())).ToArray(),
                ParentModel = snapshot.ParentModel,
                Comment = snapshot.Comment,
                Attempts = snapshot.Attempts,
                Polling = snapshot.Polling,
                EnablePollingVariable = snapshot.EnablePollingVariable,
                StatusVariable = snapshot.StatusVariable,
                TimeOut = snapshot.TimeOut,
                ComponentMetaDataModel = ComponentMetaDataWithImageStoreModel.From(snapshot.MetaData.ComponentMetaData),
                VariableMetaDataModels = snapshot.MetaData.Variables.Select(NetworkVariableMetaDataStoreModel.From).ToArray(),
            };
        }

        /// <summary>
        /// Rebuilds the domain snapshot from stored values; the enums are restored with
        /// Enum.ToObject, which does not check that the integer is a defined member, so an
        /// out-of-range stored value comes back as an undefined enum value instead of failing.
        /// </summary>
        public Rs485DeviceSnapshot CreateDeviceSnapshot()
        {
            return new Rs485DeviceSnapshot(
                uniqueId: UniqueId,
                address: Address,
                rs485Mode: (Rs485Mode)Enum.ToObject(typeof(Rs485Mode), Rs485Mode),
                isElderRegForward: IsElderRegForward,
                isElderByteForward: IsElderByteForward,
                rs485Variables: VariableModels.Select(ProjectSettingTranslator.From),
                polling: Polling,
                timeOut: TimeOut,
                attempts: Attempts,
                comment: Comment,
                statusVariable: StatusVariable,
                enablePollingVariable: EnablePollingVariable,
                parentModel: ParentModel,
                isComment: false,
                metaData: new DeviceMetaDataSnapshot(
                    componentMetaData: ComponentMetaDataModel.CreateSnapshot(),
                    variables: VariableMetaDataModels.Select(item => new DeviceMetaDataVariable(
                        name: item.Name,
                        dataType: (VariableType)Enum.ToObject(typeof(VariableType), item.DataType),
                        register: item.Register,
                        comment: item.Comment)
                    )
                ),
                version: Version
            );
        }
    }
}
