using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Description items in container files, in the text form of <see cref="DescriptionItemSerializer"/>. The template of a
    /// file is its copy as it stood before the program first changed it (<c>&lt;file&gt;.template</c>): loading prefers it,
    /// and a rollback puts it back in place of the file.
    /// </summary>
    public sealed class DescriptionItemFileRepository : IDescriptionItemRepository
    {
        private static string GetTemplateName(string fileName) => fileName + ".template";

        public void StoreToFile(IEnumerable<DescriptionItem> descriptionItems, string fileName)
        {
            var directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory))
                Directory.CreateDirectory(directory);
            File.WriteAllBytes(fileName, DescriptionItemSerializer.Serialize(descriptionItems).ToArray());
        }

        /// <exception cref="FileTemplateNotCreatedException">The file's template could not be made.</exception>
        public void StoreToFileWithTemplateCreating(IEnumerable<DescriptionItem> descriptionItems, string fileName)
        {
            var templateName = GetTemplateName(fileName);
            try
            {
                if (File.Exists(fileName) && !File.Exists(templateName))
                    File.Copy(fileName, templateName);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                throw new FileTemplateNotCreatedException();
            }
            StoreToFile(descriptionItems, fileName);
        }

        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        public IEnumerable<DescriptionItem> Load(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
                return DescriptionItemSerializer.Deserialize(stream);
        }

        public IEnumerable<DescriptionItem> LoadFromTemplateIfExist(string fileName)
        {
            var templateName = GetTemplateName(fileName);
            return Load(File.Exists(templateName) ? templateName : fileName);
        }

        public Task<IEnumerable<DescriptionItem>> LoadFromTemplateIfExistAsync(string fileName)
        {
            return Task.Run(() => LoadFromTemplateIfExist(fileName));
        }

        public void RollBackToTemplate(string fileName)
        {
            var templateName = GetTemplateName(fileName);
            if (!File.Exists(templateName))
                return;
            File.Copy(templateName, fileName, true);
            File.Delete(templateName);
        }
    }
}
