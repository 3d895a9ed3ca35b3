// Stand-in for the maker's framework (Owen.DeviceContainersVer2.Entities).
namespace Owen.DeviceContainersVer2.Entities
{
    public class DescriptorSection
    {
    }

    public class PropertySection
    {
    }

    public class AutoParamSettings
    {
    }
}
