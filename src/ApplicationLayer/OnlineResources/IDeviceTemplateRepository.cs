/*
 * Tracks device templates by Guid together with file names: check, add, remove one, or remove all.
 */
namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public interface IDeviceTemplateRepository
{
    bool ContainsTemplate(Guid templateId);
    void AddTemplate(Guid templateId, string templateFileName);
    void RemoveTemplate(Guid templateId);
    void RemoveAllTemplates();
}
