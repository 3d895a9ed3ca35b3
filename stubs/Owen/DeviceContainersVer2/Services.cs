// Stand-in for the maker's framework (Owen.DeviceContainersVer2).
namespace Owen.DeviceContainersVer2
{
    public interface IFindParameterDescriptorService
    {
    }

    public class FindDescriptorSectionService
    {
    }

    public class FindPropertySectionService
    {
    }
}
