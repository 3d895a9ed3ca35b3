using AQteck.InterfaceRs485.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces
{
    /// <summary>
    /// Stored description of a variable of a device template; the data type is kept as the plain
    /// integer of VariableType.
    /// </summary>
    public class NetworkVariableMetaDataStoreModel
    {
        public string Name { get; init; }

        public int DataType { get; init; }

        public uint Register { get; init; }

        public string Comment { get; init; }

        internal static NetworkVariableMetaDataStoreModel From(DeviceMetaDataVariable variable) => new()
        {
            Name = variable.Name,
            DataType = (int)variable.DataType,
            Register = variable.Register,
            Comment = variable.Comment,
        };
    }
}
