using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// Keeps the descriptions of containers in files in the text form of <see cref="DescriptionItemSerializer"/>. The first
    /// time a file is written over, its original is kept beside it as "*.template": loads prefer the template, and a roll
    /// back puts it back in the file's place.
    /// </summary>
    public class DescriptionItemFileRepository : IDescriptionItemRepository
    {
        private const string TemplateExtension = ".template";

        public void StoreToFile(IEnumerable<DescriptionItem> descriptionItems, string fileName)
        {
            var directory = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllBytes(fileName, DescriptionItemSerializer.Serialize(descriptionItems).ToArray());
        }

        public void StoreToFileWithTemplateCreating(IEnumerable<DescriptionItem> descriptionItems, string fileName)
        {
            var templateFileName = fileName + TemplateExtension;
            if (File.Exists(fileName) && !File.Exists(templateFileName))
            {
                File.Copy(fileName, templateFileName);
            }

            StoreToFile(descriptionItems, fileName);
        }

        /// <summary>
        /// A missing file throws <see cref="FileNotFoundException"/>.
        /// </summary>
        public IEnumerable<DescriptionItem> Load(string fileName)
        {
            using var stream = File.OpenRead(fileName);
            return DescriptionItemSerializer.Deserialize(stream);
        }

        public IEnumerable<DescriptionItem> LoadFromTemplateIfExist(string fileName)
        {
            var templateFileName = fileName + TemplateExtension;
            return Load(File.Exists(templateFileName) ? templateFileName : fileName);
        }

        public Task<IEnumerable<DescriptionItem>> LoadFromTemplateIfExistAsync(string fileName) =>
            Task.Run(() => LoadFromTemplateIfExist(fileName));

        /// <summary>
        /// A file that was never written over has no template and stays as it is.
        /// </summary>
        public void RollBackToTemplate(string fileName)
        {
            var templateFileName = fileName + TemplateExtension;
            if (!File.Exists(templateFileName))
            {
                return;
            }

            File.Copy(templateFileName, fileName, true);
            File.Delete(templateFileName);
        }
    }
}
