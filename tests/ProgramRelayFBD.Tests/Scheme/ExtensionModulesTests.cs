/*
 * Drives the extension-module path of the device settings against the shipped relay12 description,
 * with Host supplying what the settings window would. Each test loads the description, builds a
 * project with a DrawingView over it and creates the relay's own pins. It then asks
 * DeviceModulesProxy for the modules Host offers. Calling CreateModel on a module is expected to
 * reach Host.AddDeviceModule, which records the model in Settings and draws the module's pins into
 * the project. The tests then inspect the scheme, compile it with the series-200 generator, or
 * allocate and free slots through DeviceModulesHostAdapter and the module's tree node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Tests.Devices;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// Device settings > Extension modules > Add: the module that Relay 12's description offers comes from its factory's
    /// library; put in a slot, it joins the project's settings and the scheme gets its inputs and outputs (titled with
    /// the slot), built by the pin modules its own description names. The relay's slots are taken from the first; a module's
    /// node in the settings removes it with its inputs and outputs.
    /// </summary>
    public class ExtensionModulesTests
    {
        [Fact]
        public void ModuleOfferedByRelay12_PutInASlot_GivesTheSchemeItsInputsAndOutputs()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            project.CreateInputsOutputs();
            // These descriptions are what Host searches by Dev in AddDeviceModule to find the pin
            // factory for a model.
            var host = new Host(relay12, project, ModuleDescriptionAgent.Instance.GetModuleDescriptions());

            // The module is picked by its string equality with "ext8", reached through the
            // IEquatable<string> cast.
            var module = new DeviceModulesProxy().GetDeviceModules(host).Single(item => ((IEquatable<string>)item).Equals("ext8"));
            // The DeviceInfo argument is the slot number. Slot 0 gives pin titles ending in "(1)",
            // one more than the slot.
            var model = (IDeviceModuleModelInfo)module.CreateModel(new DeviceInfo(0));

            // The model CreateModel returns is the very instance that AddDeviceModule stored in
            // Settings.
            Assert.Same(model, Assert.Single(host.Settings.GetDeviceExtensionModels()));
            var inputs = project.ActiveLayer.Nodes.OfType<ModuleInputElement>().ToList();
            // Each title is the pin name, a line break and the slot shown in parentheses; this
            // module has four inputs, I1 to I4.
            Assert.Equal(new[] { "I1", "I2", "I3", "I4" }.Select(title => title + Environment.NewLine + "(1)"), inputs.Select(item => item.Title));
            Assert.Equal(4, project.ActiveLayer.Nodes.OfType<ModuleOutputElement>().Count());
            // The model's InputIdentificators must list the drawn inputs' UniqueIds in the same
            // order; this ties the settings model to the scheme elements.
            Assert.Equal(inputs.Select(item => item.UniqueId), model.InputIdentificators);
        }

        [Fact]
        public void ModuleInputWiredToItsOutput_Builds_ReadingAndWritingTheModulesVariablesInItsSlot()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            project.CreateInputsOutputs();
            var host = new Host(relay12, project, ModuleDescriptionAgent.Instance.GetModuleDescriptions());
            new DeviceModulesProxy().GetDeviceModules(host).Single().CreateModel(new DeviceInfo(1));
            var input = project.ActiveLayer.Nodes.OfType<ModuleInputElement>().First();
            var output = project.ActiveLayer.Nodes.OfType<ModuleOutputElement>().First();
            // Each module pin carries exactly one port, so Single finds the wire ends.
            var from = input.Ports.Nodes.OfType<PortConnection>().Single();
            var to = output.Ports.Nodes.OfType<PortConnection>().Single();
            // The wire is created, then added to the layer, then connected; the other files in
            // this suite follow the same order.
            var wire = Connector.Factory.Create(new[] { from.Location, to.Location }, from, to, false);
            project.ActiveLayer.AddChild(wire);
            wire.ConnectTo(from, to);
            // The facade gives the generator host.Settings, which holds the module model the
            // compiled variables must refer to.
            var facade = new MainPresenterFacade(null!, project, null!, new GeneratorFacade(relay12), host.Settings);
            var analyzer = new DefaultSchemeAnalyzer(project, new GeneratorSeries200Factory(facade).CreateGenerator(relay12), null!, CancellationToken.None);

            // Built off the view's thread, whose synchronization context no message loop runs here.
            var item = Task.Run(() => analyzer.CreateProgramAsync(new AnalizeVariablesWithExternalReferencesOnly(new VariableWithExternalReferencesOnlySpecification())))
                .GetAwaiter().GetResult();

            // The wired output element must be among the built program's elements.
            Assert.Contains(output, item.Elements);
            // GetRealVariable resolves each pin's descriptor to the variable in the built program;
            // both must be DeviceModuleVariable.
            var variables = new[] { input.GetVariableDescriptors().Single(), output.GetVariableDescriptors().Single() }
                .Select(variable => (DeviceModuleVariable)((BaseVariableInfo)variable).GetRealVariable(item.Program)).ToList();
            Assert.Equal(new[] { "Input", "Output" }, variables.Select(variable => variable.InputOutputType.ToString()));
            Assert.All(variables, variable => Assert.Equal(1u, variable.ModuleInfo.Address));
        }

        [Fact]
        public void ModulesTakeTheRelaysSlotsFromTheFirst_AndOneRemovedFromItsNodeTakesItsInputsAndOutputs()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            project.CreateInputsOutputs();
            var modules = ModuleDescriptionAgent.Instance.GetModuleDescriptions();
            var host = new Host(relay12, project, modules);
            // The presenter gets the relay, the same Settings that Host fills and the loaded
            // version map. Slot allocation and the devices configuration therefore read the models
            // the modules add.
            var presenter = WindowStandIn.MainPresenter(null!, ("_currentDeviceDescription", relay12), ("_projectSettingsModelRepo", host.Settings),
                ("_mapVersions", new LoadDeviceVersionMapService().Load().ToList()));
            // The adapter finds free slots from host.Settings. Host's own GetFreeSlotNumber always
            // returns 0 and is not used here.
            var slots = new DeviceModulesHostAdapter(presenter, null!, null!, modules, host.Settings);
            var ext8 = new DeviceModulesProxy().GetDeviceModules(host).Single();

            // As Device settings > Extension modules > Add puts each in the first free slot, and writing the program counts them.
            var first = ext8.CreateModel(new DeviceInfo((int)slots.GetFreeSlotNumber()));
            ext8.CreateModel(new DeviceInfo((int)slots.GetFreeSlotNumber()));

            // With both slots taken, another request throws, so relay12 has room for exactly two
            // modules here.
            Assert.Throws<InvalidOperationException>(() => slots.GetFreeSlotNumber());
            // The configuration reports slots 0 and 1 as 1 and 2.
            Assert.Equal(new uint[] { 1, 2 }, presenter.CreateDevicesConfiguration().GetModuleDeviceConfigurations().Select(item => item.SlotNumber));
            // This is the node for the first model, in slot 0; its text ends in "(1)".
            var node = (TreeNodeEx)ext8.CreateNodeContainer(first).GetTreeNode();
            Assert.Equal("Extension 8 I/O (1)", node.Text);
            // The node's single context command is expected to remove the module. That reaches
            // Host.RemoveDeviceModule, which clears the pins from the scheme and then the model
            // from Settings.
            node.ContextCommands.Single().PerformClick();
            Assert.Equal(1u, Assert.Single(host.Settings.GetDeviceExtensionModels()).SlotNumber);
            // The remaining module's inputs keep "(2)"; removing slot 0 does not renumber them.
            Assert.All(project.ActiveLayer.Nodes.OfType<ModuleInputElement>(), input => Assert.EndsWith("(2)", input.Title));
            // Slot 0 is free again and is returned before any other.
            Assert.Equal(0u, slots.GetFreeSlotNumber());
        }

        /// <summary>What the device settings give the extension modules (DeviceModulesHostAdapter and FormPresenter's AddDeviceModuleElements).</summary>
        private sealed class Host : IDeviceModuleHost
        {
            private readonly DeviceDescription _description;
            private readonly DrawingDocument _project;
            private readonly IEnumerable<DeviceDescription> _modules;

            public Host(DeviceDescription description, DrawingDocument project, IEnumerable<DeviceDescription> modules)
            {
                _description = description;
                _project = project;
                _modules = modules;
            }

            /// <summary>
            /// Filled by AddDeviceModule and emptied by RemoveDeviceModule; the tests and adapters
            /// read the same instance.
            /// </summary>
            public ProjectSettingsModelRepository Settings { get; } = new();

            /// <summary>
            /// Records the model first, then draws its pins. The description is found by matching
            /// Dev to the model's HardwareDev, and Single throws if none or several match.
            /// </summary>
            public void AddDeviceModule(IModelInfo deviceModuleModel)
            {
                Settings.Add(deviceModuleModel);
                var model = (IDeviceModuleModelInfo)deviceModuleModel;
                new DeviceModulesInOutFactory(_modules.Single(item => item.Dev == model.HardwareDev), model, null, null, _description, Settings)
                    .CreateInputsOutputs(_project);
            }

            public DeviceDescription GetDeviceDescription() => _description;

            public IEnumerable<DeviceDescription> GetModuleDescriptions() => _modules;

            public uint GetFreeSlotNumber() => 0;

            public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();

            public INodeContainer GetDeviceModuleContainer() => null!;

            public void RemoveDeviceModule(IModelInfo deviceModuleModel)
            {
                // The pins go first. If the service reports failure the method throws, and the
                // model stays in Settings.
                if (!new RemoveDeviceExtensionService().RemoveFromProject((IDeviceModuleModelInfo)deviceModuleModel, _project))
                    throw new InvalidOperationException();
                Settings.Remove(deviceModuleModel);
            }

            public void Sort(NTreeNodeCollection nodeCollection) { }

            public T GetElement<T>(Guid elementId) => throw new NotSupportedException();

            /// <summary>
            /// Throws with the message text, so any message the module code tries to show fails the
            /// test.
            /// </summary>
            public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window? owner = null, IHyperLinkProcessor? hyperLinkProcessor = null) =>
                throw new InvalidOperationException(text);

            public void ShowNotification(string title, string message, Image image) { }

            /// <summary>
            /// Rethrows, so an error that would be shown with details surfaces in the test.
            /// </summary>
            public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner = null) => throw exception;
        }
    }
}
