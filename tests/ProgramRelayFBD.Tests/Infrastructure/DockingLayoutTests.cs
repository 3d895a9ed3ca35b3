using System.IO;
using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.InfrastructureLayer.Details;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The main window saves its docking layout as JSON and puts it back: panels return to the zones
    /// and places they had, and a window without a form has no layout to save.
    /// </summary>
    public class DockingLayoutTests
    {
        [Fact]
        public void SavedLayout_PutsThePanelsBackWhereTheyWere()
        {
            using var form = new Form();
            var manager = new NDockManager { Form = form };
            var host = new NDockingPanelHost();
            manager.RootContainer.RootZone.AddChild(host);
            var watch = new NDockingPanel { Key = "Watch" };
            var library = new NDockingPanel { Key = "Library" };
            host.AddChild(watch);
            host.AddChild(library);
            var state = new MyDockingFrameworkState(manager);
            using var stream = new MemoryStream();

            Assert.True(state.Save(stream));
            manager.ResetLayout();
            Assert.Equal(DockState.Hidden, watch.DockState);

            stream.Position = 0;
            Assert.True(state.Load(stream));

            Assert.Equal(DockState.Docked, watch.DockState);
            Assert.Equal(DockState.Docked, library.DockState);
            var layout = (NDockManagerData)manager.GetSerializationData();
            Assert.Equal(0, layout.PanelStates["Watch"].Index);
            Assert.Equal(1, layout.PanelStates["Library"].Index);
            Assert.Equal(layout.PanelStates["Watch"].ZoneID, layout.PanelStates["Library"].ZoneID);
        }

        [Fact]
        public void WithoutAForm_NothingIsSaved()
        {
            var state = new MyDockingFrameworkState(new NDockManager());
            using var stream = new MemoryStream();

            Assert.False(state.Save(stream));
            Assert.Equal(0, stream.Length);
        }
    }
}
