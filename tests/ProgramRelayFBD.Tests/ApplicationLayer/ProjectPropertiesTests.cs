using System;
using System.IO;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// File > Project properties has its algorithm page for a relay whose description says it keeps the algorithm's
    /// group, number and version: a new project's settings get the page's model, and what the page sets is saved with
    /// the project and read back.
    /// </summary>
    public class ProjectPropertiesTests
    {
        [Fact]
        public void Relay12Project_HasTheAlgorithmPage_WhoseFieldsAreSavedAndReadBack()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");

            var model = Assert.Single(new ModelInfoCollectionBuilder(relay12).AddAlgorithmPropertiesModel().Build().OfType<AlgorithmPropertiesModel>());
            var page = new AlgorithmPropertiesPresenter(model) { Group = "7", Number = "12", MajorVersion = "1", MinorVersion = "2" };
            page.OnOk();
            var saved = (AlgorithmPropertiesModel)ProjectSettingTranslator.From(ProjectSettingTranslator.To(model), null!, null!);

            Assert.Equal(("7", "12", "1.2.0"), (saved.Group, saved.Number, saved.Version));
        }
    }
}
