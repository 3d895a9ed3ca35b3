using System;
using System.Linq;
using AQteck.InterfaceRs485.Models;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    /// <summary>
    /// Stored metadata of a device template: the component's description and its variables, as the
    /// "MetaData" entry of a template file holds them.
    /// </summary>
    public class DeviceMetaDataStoreModel
    {
        public ComponentMetaDataWithImageStoreModel ComponentMetaDataModel { get; init; }

        public NetworkVariableMetaDataStoreModel[] VariableMetaDataModels { get; init; }

        internal static DeviceMetaDataStoreModel From(DeviceMetaDataSnapshot snapshot) => new()
        {
            ComponentMetaDataModel = ComponentMetaDataWithImageStoreModel.From(snapshot.ComponentMetaData),
            VariableMetaDataModels = snapshot.Variables.Select(NetworkVariableMetaDataStoreModel.From).ToArray(),
        };

        internal DeviceMetaDataSnapshot CreateSnapshot() =>
            new(ComponentMetaDataModel.CreateSnapshot(),
                (VariableMetaDataModels ?? Array.Empty<NetworkVariableMetaDataStoreModel>()).Select(item => new DeviceMetaDataVariable(
                    item.Name, (VariableType)Enum.ToObject(typeof(VariableType), item.DataType), item.Register, item.Comment)));
    }
}
