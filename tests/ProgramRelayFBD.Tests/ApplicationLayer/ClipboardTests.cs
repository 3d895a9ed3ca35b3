using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nevron.UI.WinForm.Docking;
using Owen.ProgrammableRelay.Factories;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Tests.Devices;
using Xunit;

namespace ProgramRelayFBD.Tests.ApplicationLayer
{
    /// <summary>
    /// Pasting takes elements copied by this version or an older one, whatever their build, and
    /// refuses elements copied by a newer one. Copying from a macro leaves the project's unsaved changes marked.
    /// </summary>
    public class ClipboardTests
    {
        [Theory]
        [InlineData("1.2.9", "1.2.0", true)]
        [InlineData("1.1.0", "1.2.0", true)]
        [InlineData("1.3.0", "1.2.5", false)]
        public void CheckByVersion_ComparesMajorAndMinorOnly(string clipboardVersion, string currentVersion, bool compatible)
        {
            Assert.Equal(compatible, new CheckClipboardDataForCompatibility().CheckByVersion(Version.Parse(clipboardVersion), Version.Parse(currentVersion)));
        }

        [Fact]
        public async Task CopyFromAnUnchangedMacro_KeepsTheProjectsUnsavedChangesMarked()
        {
            // The project has an unsaved edit; the macro open beside it has none, and a block of it is copied (Ctrl+C).
            var project = ProjectFactory.Create(ShippedDevices.Load("relay12.tag"), new NoNetworkDevices(), null, null, null, null);
            project.IsModified = true;
            var macro = MacroFactory.Instance.CreateEmptyMacro(ShippedDevices.Load("macro.tag"));
            var answers = new Dictionary<string, object> { ["GetProjectDocument"] = project, ["DockManager"] = new NDockManager() };
            var window = WindowStandIn.Create<IFormView>(answers);
            answers["Presenter"] = WindowStandIn.MainPresenter(window);
            var clipboard = Fake.Of<IClipboardTool>();
            using var view = new DrawingView(new DrawingViewPresenter(null!, new CopyPasteTool(new VisualyUpdateElementsService(), clipboard, Fake.Of<IDrawingDocumentRepository>()),
                null!, null!, clipboard, null!, new ProjectSettingsModelRepository()), window, macro, null!, null!);
            view.ServiceManager.AddService(new DrawingSimulationService(new DebuggingSettingsViewModel(), new VariablesWatchViewModel(), new ProgramRelayFBD.DomainLayer.Helper.SimulatorDateTimeProvider(), null, null));
            var block = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            block.Initialize();
            macro.ActiveLayer.AddChild(block);
            macro.IsModified = false;
            view.Selection.SingleSelect(block);

            await view.CopyFromDocument();

            Assert.True(project.IsModified);
        }
    }
}
