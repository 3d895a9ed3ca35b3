/*
 * Project setting kinds numbered by position from None at 0 to InputFilter at 10; inserting a
 * member mid-list shifts every later number.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    public enum ProjectSettingDiscriminator
    {
        None,
        MainDevice,
        DateTime,
        MappingParameters,
        Rs485Interface,
        RemoteSlaveDevice,
        SymbolScreen,
        AlgorithmProperties,
        DeviceModuleModel,
        DeviceExtensionModelVer2,
        InputFilter
    }
}
