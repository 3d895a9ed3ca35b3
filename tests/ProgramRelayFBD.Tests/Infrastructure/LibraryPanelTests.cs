using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.UI.WinForm.Controls;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Presenters;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The library panel: a tab shows what its library document holds, blocks added after the tab is made (a device's,
    /// or imported macros) and removals alike; the tabs of the project's relay (Relay 12's Clock) stay when the library is
    /// built again and follow the relay that File > Change target device picks.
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

        [Fact]
        public void RelaysTabs_StayWhenTheLibraryIsBuiltAgain_AndFollowTheRelayPickedForTheProject()
        {
            DeviceDescription relay8 = ShippedDevices.Load("relay8.tag"), relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            var browser = new NLibraryBrowser();
            var commands = Fake.Of<IContextMenuCommandFactory>(new Dictionary<string, object> { ["CreateEditMacroCommand"] = new NCommand() });
            var presenter = new LibraryPresenter(new LibraryPanel(), null!, browser, null!, null!, commands, null!, new ProgressViewModel());
            using var view = new DrawingView(null, null, project, new LibraryDefaultFactory(presenter, new MacroLibraryGroupFactory(presenter)), null);
            bool HasClockTab() => browser.Bands.Any(band => band.Name == "Clock");

            presenter.InitializeLibrary(view);
            // Built again as the Group view and back, or another document's tab and back, build it.
            presenter.InitializeLibrary(view);
            Assert.True(HasClockTab());

            var change = new ChangeProjectPlatformService();
            change.ChangeByRules(new[] { new LibraryBuiltAgain(presenter, view) }, relay8, project);
            Assert.False(HasClockTab());
            change.ChangeByRules(new[] { new LibraryBuiltAgain(presenter, view) }, relay12, project);
            Assert.True(HasClockTab());
        }

        /// <summary>The library built again on a change of relay, as the clocks' rule (ClocksPlatformRule) builds it for the project's view.</summary>
        private sealed class LibraryBuiltAgain : IChangeTargetPlatformRule
        {
            private readonly LibraryPresenter _presenter;
            private readonly DrawingView _view;

            public LibraryBuiltAgain(LibraryPresenter presenter, DrawingView view) => (_presenter, _view) = (presenter, view);

            public void Run(DeviceDescription deviceDescription) => _presenter.InitializeLibrary(_view);
        }

        /// <summary>The main window as the library's panel, in its list view.</summary>
        private sealed class LibraryPanel : ILibraryView
        {
            public event EventHandler? ClosedAllDocuments { add { } remove { } }

            public Type TypeLibraryDocument => typeof(MyLibraryDocument);

            public NCommand CommandRemoveLibraryMaster { get; } = new NCommand();

            public T GetActiveDocument<T>() where T : class => null!;
        }
    }
}
