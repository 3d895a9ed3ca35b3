using System.IO;
using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.PresentationLayer;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The main window keeps its docking layout between sessions: a panel the user set aside in one session stands there
    /// in the next, and a window without a form has no layout to save.
    /// </summary>
    public class DockingLayoutTests
    {
        /// <summary>A window's docking manager with the watch and library panels docked, as a start lays them out.</summary>
        private sealed class Window : IDockManagerContainer
        {
            public Window(Form form)
            {
                DockManager = new NDockManager { Form = form };
                var host = new NDockingPanelHost();
                DockManager.RootContainer.RootZone.AddChild(host);
                host.AddChild(Watch);
                host.AddChild(Library);
            }

            public NDockManager DockManager { get; }

            public NDockingPanel Watch { get; } = new() { Key = "Watch" };

            public NDockingPanel Library { get; } = new() { Key = "Library" };
        }

        [Fact]
        public void APanelSetAsideInOneSession_StandsAsideInTheNext()
        {
            using var form = new Form();
            var session = new Window(form);
            session.Watch.AutoHide(AutoHideLocation.Left);
            ConfigPanels.SaveConfig(session);

            var next = new Window(form);
            Assert.Equal(DockState.Docked, next.Watch.DockState);
            ConfigPanels.OpenConfig(next);

            Assert.Equal(DockState.AutoHideLeft, next.Watch.DockState);
            Assert.Equal(DockState.Docked, next.Library.DockState);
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
