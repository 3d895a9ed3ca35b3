/*
 * Loads linker description items synchronously or asynchronously, and saves a set of them.
 */
using Owen.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface ILinkerDescriptionItemRepository
{
    IEnumerable<DescriptionItem> LoadLinkDescriptionItems();
    Task<IEnumerable<DescriptionItem>> LoadLinkDescriptionItemsAsync();
    void SaveLinkDescriptionItems(IEnumerable<DescriptionItem> logicDescriptionItems);
}
