// Stand-in for the maker's framework (Owen.DeviceContainersVer2).
namespace Owen.DeviceContainersVer2
{
    public class DescriptionItem
    {
    }

    public interface IContainerModel
    {
    }
}
