using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The library panel: a tab shows what its library document holds, blocks added after the tab is made (a device's,
    /// or imported macros) and removals alike.
    /// </summary>
    public class LibraryPanelTests
    {
        [Fact]
        public void LibraryTab_ShowsWhatItsDocumentHoldsWhenItChanges()
        {
            var drawing = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var library = new MyLibraryDocument();
            var tab = new AddLibraryComponentTabService(new NLibraryBrowser()).AddTabFromDocument(library, "Clock", null, null);
            var block = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            block.Initialize();

            DrawingDocument.AddElementToLibrary(library, block, "TON", drawing);
            Assert.Equal(new[] { "TON" }, tab.View.Items.Cast<ListViewItem>().Select(i => i.Text));

            library.EventSinkService.Pause();
            library.RemoveChild(library.Masters.Single());
            library.EventSinkService.Resume();
            library.UpdateAllViews();
            Assert.Empty(tab.View.Items);
        }
    }
}
