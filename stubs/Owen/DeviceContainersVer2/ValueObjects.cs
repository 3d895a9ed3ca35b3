// Stand-in for the maker's framework (Owen.DeviceContainersVer2.ValueObjects).
namespace Owen.DeviceContainersVer2.ValueObjects
{
    public enum MappingTypeEnum
    {
    }

    public class DescriptionNodeValue
    {
    }

    public class LinkPoint
    {
    }

    public enum DataType
    {
    }

    public class Modifier
    {
    }

    public class DescriptionNodeValueSnapshot
    {
    }
}
