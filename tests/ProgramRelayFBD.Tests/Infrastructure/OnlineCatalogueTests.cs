/*
 * Runs the online component manager against catalogues built in a temporary folder. The first test
 * writes two catalogues, adds their addresses to the running program's configuration and re-reads
 * it. It then lists both components in the manager page's grid and loads the checked rows into the
 * library. Each file's content is the name of its catalogue folder, so the test can tell which
 * address a file came from. Callbacks that the presenter and proxy post to the current context go
 * to a QueuedContext, and Pump runs them on the test thread until a condition holds. The finally
 * block restores the context and the configuration file, re-reads the configuration and deletes
 * the catalogue and library files.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ninject;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.General.OnlineDescriptions;
using ProgramRelayFBD.Analytics;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.OnlineResources;
using ProgramRelayFBD.DI_Inject_Modules;
using ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Macros;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.PresentationLayer.Presenters;
using ProgramRelayFBD.PresentationLayer.Views;
using Xunit;

namespace ProgramRelayFBD.Tests.Infrastructure
{
    /// <summary>
    /// The component manager with its catalogue addresses pointed at a local folder, as the README tells: the macro
    /// catalogue and the device catalogue are both config.xml, yet each is read from its own address; macros and device
    /// templates show in one grid, and the checked ones load into the library.
    /// </summary>
    public class OnlineCatalogueTests
    {
        /// <summary>The window's context: what is posted to it runs when the test pumps it, on the test's thread.</summary>
        private readonly QueuedContext _context = new();

        [Fact]
        public void LocalCatalogue_ListsMacrosAndDeviceTemplates_AndLoadsThemToTheLibrary()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "catalogue-" + Guid.NewGuid())).FullName;
            var library = Brand.Current.LibraryComponentAdress;
            // Guid-based names keep these files from clashing with others in the shared library
            // folder.
            string macro = "Pump-" + Guid.NewGuid() + ".tple", device = "Meter-" + Guid.NewGuid() + ".dvtpe";
            // The addresses are set as the README sets them, in the running program's configuration.
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var settings = configuration.AppSettings.Settings;
            // The file's exact text is kept so that the finally block can write it back, which
            // removes the two added keys.
            var original = File.ReadAllText(configuration.FilePath);
            // The test thread's context is saved so that finally can put it back after _context
            // replaces it.
            var context = SynchronizationContext.Current;
            try
            {
                // Catalogue returns the catalogue folder's path, and that path becomes the
                // address; the component file's content is "macroes", the folder name.
                settings.Add("OnlineMacroesAddress", Catalogue(folder, "macroes", "OnlineMacro", "Pump", macro));
                settings.Add("OnlineNetDevicesAddress", Catalogue(folder, "netdevices", "OnlineLibraryNetDevice", "Meter", device));
                configuration.Save();
                // Without this step, the keys just saved might not be seen by later configuration
                // reads in this process.
                ReadConfigurationAgain();
                // The start initialises the analytics that the loads report to, with what the program binds.
                if (typeof(AnalyticsFacade).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null) == null)
                    AnalyticsFacade.Initialize(new StandardKernel(new MainInjectModule(Array.Empty<string>())).Get<IAnalytics>());

                // One DeviceTargetRepository is shared by the macro template reader and the
                // drawing document repository.
                var deviceTargets = new DeviceTargetRepository();
                var import = new ImportComponentToProjectService(new MacroTemplateReader(deviceTargets), new DeviceTemplateRepository(), null!, null!,
                    new DrawingDocumentRepository(deviceTargets, new ProjectSettingsModelRepository()));
                var log = new HidingOuputLogPresenter("Results", "Errors", "Done");
                var header = new CustomDataGridViewCheckBoxColumnHeaderCell();
                using var proxy = new ComponentManagerOnlineProxy();
                var presenter = new OnlineComponentManagerPresenter(import, header, log, proxy, new ComponentManagerProjectStatusSynchronizer(),
                    new IndexFileNameIfNeededService());
                using var page = new OnlineComponentManagerPage(presenter, header, new ComponentDataGridBehaviour());
                // Find with true searches nested controls too; Single fails if the page holds no
                // grid of that name, or more than one.
                var grid = page.Controls.Find("componentDataGridView", true).OfType<DataGridView>().Single();
                page.CreateControl();
                // Set once the controls are made, since making the first one sets the window's own context.
                SynchronizationContext.SetSynchronizationContext(_context);

                presenter.LoadOnlineComponentsInfo();
                // Pump runs the queued callbacks until the grid shows two rows: one macro and one
                // device template.
                Pump(() => grid.Rows.Count == 2);

                var rows = grid.Rows.Cast<DataGridViewRow>().ToList();
                // The Type column is found by its bound property, so the check does not depend on
                // column order.
                var typeColumn = grid.Columns.Cast<DataGridViewColumn>().Single(column => column.DataPropertyName == "Type");
                // Both sides are sorted, so the check holds whatever order the catalogues' rows
                // arrive in.
                Assert.Equal(new[] { "Meter", "Pump" }, rows.Select(row => ((ComponentManagerOnlineEntity)row.DataBoundItem).Name).OrderBy(name => name));
                // Sorting orders the cell values by the enum's values, and the expected array
                // lists them in that same order.
                Assert.Equal(new object[] { ComponentTypesEnum.Device, ComponentTypesEnum.Macro }, rows.Select(row => row.Cells[typeColumn.Index].Value).OrderBy(type => type));

                foreach (var component in presenter.ManagerComponents)
                    component.IsSelected = true;
                var load = presenter.LoadSelectedComponents(LoadDestination.ToLibrary);
                // The load's continuations are posted to _context, so the task can only complete
                // while Pump runs them.
                Pump(() => load.IsCompleted);

                // The content "macroes" shows the macro was fetched from the macro address and not
                // from the device address.
                Assert.Equal("macroes", File.ReadAllText(Path.Combine(library, macro)));
                Assert.Equal("netdevices", File.ReadAllText(Path.Combine(library, device)));
                // Loading clears the selection of every component it loaded.
                Assert.DoesNotContain(presenter.ManagerComponents, component => component.IsSelected);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
                // Writing the original text back and re-reading it leaves no test keys behind for
                // later tests.
                File.WriteAllText(configuration.FilePath, original);
                ReadConfigurationAgain();
                File.Delete(Path.Combine(library, macro));
                File.Delete(Path.Combine(library, device));
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Both catalogues are named config.xml; only their folders differ.
        /// </summary>
        [Fact]
        public void CataloguesOfOneFileName_AreEachReadFromTheirOwnAddress()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "catalogue-" + Guid.NewGuid())).FullName;
            try
            {
                using var proxy = new ComponentManagerOnlineProxy();
                var read = new System.Collections.Generic.List<string>();
                foreach (var name in new[] { "macroes", "netdevices" })
                {
                    // The count is taken before each call, so Pump waits for this catalogue's read
                    // and not for the one before.
                    var count = read.Count;
                    // The call is not awaited; its end is seen through read growing. A failure is
                    // rethrown on the test thread when Pump runs the posted error callback.
                    proxy.GetLocalFileName(Catalogue(folder, name, "OnlineMacro", name, name + ".tple"), "config.xml",
                        file => read.Add(File.ReadAllText(file)), error => throw error, _context);
                    Pump(() => read.Count > count);
                }

                // Different names at the two indexes show the second read did not get the first
                // address's file.
                Assert.Contains("<Name>macroes</Name>", read[0]);
                Assert.Contains("<Name>netdevices</Name>", read[1]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Reads the configuration again, as a program started afresh does: Mono's RefreshSection keeps the configuration
        /// that it has read once (its client configuration system's cfg), so that is dropped too.
        /// </summary>
        private static void ReadConfigurationAgain()
        {
            // Marks appSettings for reloading on its next read.
            ConfigurationManager.RefreshSection("appSettings");
            // Null-conditional steps skip the reset when the runtime has no such field.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(system, null);
        }

        private sealed class QueuedContext : SynchronizationContext
        {
            /// <summary>
            /// A concurrent queue, because posts can come from pool threads while Pump dequeues on
            /// the test thread.
            /// </summary>
            public readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback Callback, object? State)> Posted = new();

            /// <summary>
            /// Post only queues the callback; Send keeps the base behaviour of running the callback
            /// at once on the caller's thread.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object? state) => Posted.Enqueue((callback, state));
        }

        /// <summary>A catalogue folder whose config.xml lists one component, with the component's file beside it.</summary>
        private static string Catalogue(string folder, string name, string entity, string component, string fileName)
        {
            // CreateDirectory returns the existing folder if it is already there, so a name used
            // twice shares one folder.
            var path = Directory.CreateDirectory(Path.Combine(folder, name)).FullName;
            // With entity "OnlineMacro", the root is ArrayOfOnlineMacro, holding one OnlineMacro
            // whose FileName points at the file written beside it.
            File.WriteAllText(Path.Combine(path, "config.xml"),
                $"<ArrayOf{entity}><{entity}><UniqueId>{Guid.NewGuid()}</UniqueId><Name>{component}</Name><GroupName>Local</GroupName>" +
                $"<FileName>{fileName}</FileName></{entity}></ArrayOf{entity}>");
            File.WriteAllText(Path.Combine(path, fileName), name);
            return path;
        }

        private void Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                // Fails the test once thirty seconds pass without the condition coming true.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "the component manager did not get there in time");
                // Drains the whole queue, including callbacks that running callbacks post in turn,
                // before the condition is checked again.
                while (_context.Posted.TryDequeue(out var posted))
                    posted.Callback(posted.State);
                // The pause gives background work time to post its next callback.
                Thread.Sleep(20);
            }
        }
    }
}
