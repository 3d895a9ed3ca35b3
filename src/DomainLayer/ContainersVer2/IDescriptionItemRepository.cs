/*
 * Saves and loads lists of description items by file name. Other variants create a template on
 * save, load from a template if one exists, or roll a file back to its template.
 */
using Owen.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IDescriptionItemRepository
{
    void StoreToFile(IEnumerable<DescriptionItem> descriptionItems, string fileName);
    void StoreToFileWithTemplateCreating(IEnumerable<DescriptionItem> descriptionItems, string fileName);
    IEnumerable<DescriptionItem> Load(string fileName);
    IEnumerable<DescriptionItem> LoadFromTemplateIfExist(string fileName);
    Task<IEnumerable<DescriptionItem>> LoadFromTemplateIfExistAsync(string fileName);
    void RollBackToTemplate(string fileName);
}
