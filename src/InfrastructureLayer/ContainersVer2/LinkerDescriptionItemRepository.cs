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
    /// The linker file of a device family (its containers and the links between them and the logic), in the folder of
    /// device utilities; it is read from its template when there is one, and the template is made on the first save.
    /// </summary>
    public sealed class LinkerDescriptionItemRepository : ILinkerDescriptionItemRepository
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly string _fileName;

        public LinkerDescriptionItemRepository(IDescriptionItemRepository descriptionItemRepository, ContainersVer2System deviceFamily)
        {
            _descriptionItemRepository = descriptionItemRepository;
            _fileName = Path.Combine(OwenLogicFolderPath.OwenLogicBinDevicePath, deviceFamily.LinkFileName);
        }

        public IEnumerable<DescriptionItem> LoadLinkDescriptionItems() => _descriptionItemRepository.LoadFromTemplateIfExist(_fileName);

        public Task<IEnumerable<DescriptionItem>> LoadLinkDescriptionItemsAsync() => _descriptionItemRepository.LoadFromTemplateIfExistAsync(_fileName);

        /// <exception cref="FileTemplateNotCreatedException">The template of the file could not be made.</exception>
        public void SaveLinkDescriptionItems(IEnumerable<DescriptionItem> logicDescriptionItems) =>
            _descriptionItemRepository.StoreToFileWithTemplateCreating(logicDescriptionItems, _fileName);
    }
}
