using System;
using System.IO;
using System.Linq;
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using Xunit;

namespace ProgramRelayFBD.Tests.Containers
{
    /// <summary>
    /// Container files of the device: the first change keeps the file as it was shipped (its template), loading reads
    /// that template, and a rollback puts it back in place of the changed file.
    /// </summary>
    public class DescriptionItemFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "form-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
                Directory.Delete(_folder, true);
        }

        private static DescriptionItem Container(string name) =>
            new DescriptionItem("CONTAINER").SetPropertyValue("NAME", name);

        [Fact]
        public void ChangedFile_KeepsItsTemplate_AndRollsBackToIt()
        {
            var repository = new DescriptionItemFileRepository();
            var fileName = Path.Combine(_folder, "device", "logic.exp");
            repository.StoreToFile(new[] { Container("shipped") }, fileName);

            repository.StoreToFileWithTemplateCreating(new[] { Container("first change") }, fileName);
            repository.StoreToFileWithTemplateCreating(new[] { Container("second change") }, fileName);

            Assert.Equal("second change", repository.Load(fileName).Single().GetPropertyValue("NAME"));
            Assert.Equal("shipped", repository.LoadFromTemplateIfExist(fileName).Single().GetPropertyValue("NAME"));

            repository.RollBackToTemplate(fileName);

            Assert.Equal("shipped", repository.Load(fileName).Single().GetPropertyValue("NAME"));
            Assert.Equal("shipped", repository.LoadFromTemplateIfExist(fileName).Single().GetPropertyValue("NAME"));
        }

        [Fact]
        public void MissingFile_IsReported()
        {
            var repository = new DescriptionItemFileRepository();

            Assert.ThrowsAny<IOException>(() => repository.Load(Path.Combine(_folder, "none.exp")));
        }
    }
}
