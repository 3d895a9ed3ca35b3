using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Keeps the links between the containers of a device family in the family's link file, in the folder of device
    /// packages: loads read the original links, saves write the file over and keep the original as its template.
    /// </summary>
    public class LinkerDescriptionItemRepository : ILinkerDescriptionItemRepository
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly ContainersVer2System _deviceFamily;

        public LinkerDescriptionItemRepository(IDescriptionItemRepository descriptionItemRepository, ContainersVer2System deviceFamily)
        {
            _descriptionItemRepository = descriptionItemRepository ?? throw new ArgumentNullException(nameof(descriptionItemRepository));
            _deviceFamily = deviceFamily ?? throw new ArgumentNullException(nameof(deviceFamily));
        }

        private string LinkFilePath => Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, _deviceFamily.LinkFileName);

        public IEnumerable<DescriptionItem> LoadLinkDescriptionItems() =>
            _descriptionItemRepository.LoadFromTemplateIfExist(LinkFilePath);

        public Task<IEnumerable<DescriptionItem>> LoadLinkDescriptionItemsAsync() =>
            _descriptionItemRepository.LoadFromTemplateIfExistAsync(LinkFilePath);

        public void SaveLinkDescriptionItems(IEnumerable<DescriptionItem> logicDescriptionItems) =>
            _descriptionItemRepository.StoreToFileWithTemplateCreating(logicDescriptionItems, LinkFilePath);
    }
}
