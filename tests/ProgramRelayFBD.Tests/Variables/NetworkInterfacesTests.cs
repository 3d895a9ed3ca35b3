using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ExternalInterfaces.BoundaryObjects;
using Owen.ExternalInterfaces.Validators;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.SchemeEditor;
using Xunit;

namespace ProgramRelayFBD.Tests.Variables
{
    /// <summary>
    /// Device settings > Interfaces > Add interface: the interfaces that the relay's description names come from their
    /// module's library; the master's line gets a remote device, whose variable the variables table makes into a
    /// remote network variable read with the description's first read function for its type. A new project's interface (the
    /// one on which the relay answers a master) is saved with the project and opened again, with the network variable the
    /// project has on it; its Float network variables take two registers each. The variables table gives the line on
    /// which the relay answers a master the page of its own network variables, and the polled line the remote device's page,
    /// where a Bool refused leaves the page its empty row and Create new variable still makes a variable.
    /// </summary>
    public class NetworkInterfacesTests
    {
        [Fact]
        public void InterfaceAddedInDeviceSettings_GivesARemoteDeviceWhoseVariableJoinsTheProject()
        {
            var (relay12, project, settings, host) = NewRelay12Project();
            var interfaces = new DeviceInterfacesContainer(new InterfaceModulesProxy(host), host);

            var add = ((TreeNodeEx)interfaces.GetTreeNode()).ContextCommands.Single();
            add.Commands.Cast<NCommand>().Single(c => c.Properties.Text == "RS-485 (master)").PerformClick();

            var line = Assert.Single(settings.GetRs485Interfaces());
            var device = Assert.IsAssignableFrom<IRs485DeviceInfo>(Assert.Single(((IModelInfo)line).GetModelChildren()));
            var variable = device.CreateVariableModel(VariableType.Float);
            variable.Name = "remote";
            var info = host.GetVariableCollectionController().AddVariableDescriptorFromModel(device, variable, host);

            Assert.IsType<RemoteNetworkVariableInfo>(info);
            Assert.Contains(info, project.ManagerInfoVariables.GetVariables());
            Assert.Equal(Rs485ReadFunction.F03, variable.ReadFunction);
        }

        [Fact]
        public async Task NewProjectsInterface_SavedAndOpened_ComesBackWithTheRelayOnIt_AndItsNetworkVariable()
        {
            var (relay12, project, settings, host) = NewRelay12Project();
            foreach (var module in new InterfaceModulesProxy(host).GetModuleInterfaces())
                module.CreateDefaultInterface();
            var relay = (IRs485DeviceInfo)((IModelInfo)settings.GetRs485Interfaces().Single()).GetModelChildren().Single();
            var variable = relay.CreateVariableModel(VariableType.Float);
            variable.Name = "net1";
            host.GetVariableCollectionController().AddVariableDescriptorFromModel(relay, variable, host);
            var targets = new DeviceTargetRepository();
            targets.AddTarget(new DeviceTarget(relay12, null));
            var saving = new DrawingDocumentRepository(targets, settings);

            await saving.Store(project);
            var opened = new ProjectSettingsModelRepository();
            var opening = new DrawingDocumentRepository(targets, opened);
            opening.Deserialize(saving.Serialize());
            var document = (await opening.LoadProjectDocumentWithoutVariableReferences(null!, null!))!;

            var line = Assert.Single(opened.GetRs485Interfaces());
            Assert.Equal(Rs485Mode.Slave, line.Mode);
            var device = Assert.IsAssignableFrom<IRs485DeviceInfo>(Assert.Single(((IModelInfo)line).GetModelChildren()));
            Assert.Equal(16u, device.Address);
            Assert.Same(Assert.Single(device.GetDeviceVariables()),
                document.ManagerInfoVariables.GetVariables().OfType<INetworkVariableInfo>().Single().VariableModel);
        }

        [Fact]
        public void FloatNetworkVariable_TakesTwoRegisters_AndOneTypedOntoItsSecondIsRefusedNamingIt()
        {
            var (relay12, _, _, host) = NewRelay12Project();
            var line = new InterfaceModulesProxy(host).GetModuleInterfaces().Select(module => module.CreateModel(new DeviceInfo(0))).First();
            var device = (IRs485DeviceInfo)line.GetModelChildren().Single();
            IRs485VariableInfo Add(string name)
            {
                // As the network variables page makes a row: the type's model at the device's first free register.
                var variable = device.CreateVariableModel(VariableType.Float);
                variable.Name = name;
                new GetFreeModbusAddressService().GetForSelfDevice(VariableType.Float, device.GetDeviceVariables().Select(NetworkVariableData.FromRs485Variable),
                    relay12.Architecture.GetNetworkDescriptions(), out var register, out _);
                variable.Register = register;
                host.GetVariableCollectionController().AddVariableDescriptorFromModel(device, variable, host);
                return variable;
            }

            Add("netFloat");
            var second = Add("netF2");
            string? refused = null;
            var checks = new ModbusRegisterRangeValidator(relay12.Architecture.GetNetworkDescriptions().GetModbusRegisterRanges(),
                new NetworkVariableBitValidator(new NetworkVariableAddressValidator(null)));

            Assert.Equal(2u, second.Register);
            Assert.False(checks.IsValid(1u, second, new Rs485Request(Rs485ValidatingParameter.MemoryIntersections), message => refused = message));
            Assert.Contains("netFloat", refused);
        }

        [Fact]
        public void NewFloatNetworkVariable_TakesTwoFreeRegisters_NotTheOneLeftBetweenTwoInts()
        {
            var (relay12, _, _, host) = NewRelay12Project();
            var line = new InterfaceModulesProxy(host).GetModuleInterfaces().Select(module => module.CreateModel(new DeviceInfo(0))).First();
            var device = (IRs485DeviceInfo)line.GetModelChildren().Single();
            // Int network variables at registers 0 and 2, as left when the one at 1 between them is deleted.
            foreach (var register in new[] { 0u, 2u })
            {
                var variable = device.CreateVariableModel(VariableType.Int);
                variable.Name = "netInt" + register;
                variable.Register = register;
                host.GetVariableCollectionController().AddVariableDescriptorFromModel(device, variable, host);
            }
            var storages = relay12.Architecture.GetNetworkDescriptions();

            // As the network variables page duplicates a Float, and the other search of the same addresses.
            new GetFreeModbusAddressService().GetForSelfDevice(VariableType.Float, device.GetDeviceVariables().Select(NetworkVariableData.FromRs485Variable),
                storages, out var free, out _);
            new GetNextNetworkAddressService().GetNextAddress(storages, device.GetDeviceVariables(), VariableType.Float, out var next, out _);

            Assert.Equal(3u, free);
            Assert.Equal(3u, next);
        }

        [Fact]
        public void VariablesTable_GivesTheRelaysOwnLineItsNetworkVariables_AndThePolledLineTheRemoteDevicesPage()
        {
            var (relay12, project, settings, host) = NewRelay12Project();
            var modules = new InterfaceModulesProxy(host);
            // File > New makes the line on which the relay answers a master; Add interface one on which it polls a device.
            foreach (var module in modules.GetModuleInterfaces())
                module.CreateDefaultInterface();
            ((TreeNodeEx)new DeviceInterfacesContainer(modules, host).GetTreeNode()).ContextCommands.Single()
                .Commands.Cast<NCommand>().Single(c => c.Properties.Text == "RS-485 (master)").PerformClick();
            var lines = settings.GetRs485Interfaces().Select(line => ((IModelInfo)line).GetModelChildren().OfType<IRs485DeviceInfo>().Single()).ToList();

            // A variable of the relay's own device is its own network variable.
            var own = lines[0];
            var variable = own.CreateVariableModel(VariableType.Int);
            variable.Name = "own";
            Assert.IsType<NetworkVariableInfo>(host.GetVariableCollectionController().AddVariableDescriptorFromModel(own, variable, host));

            // Device > Variables table: the own device's page of network variables, then the polled device's page.
            var pages = new Pages();
            new DefaultTablePagesFactory(VariablesTableLinkageTests.NewPresenter(null, pages, settings), settings).Create(project).ToList();
            Assert.Equal(new object[] { own, lines[1] }, pages.Devices);
            Assert.Equal(new[] { "network", "remote" }, pages.Kinds);
        }

        [Fact]
        public void NetworkVariablesPage_AfterABoolTypedIntoItsEmptyRowIsRefused_KeepsAnEmptyRow_AndCreatesANewVariable()
        {
            var (relay12, project, settings, host) = NewRelay12Project();
            foreach (var module in new InterfaceModulesProxy(host).GetModuleInterfaces())
                module.CreateDefaultInterface();
            var relay = (IRs485DeviceInfo)((IModelInfo)settings.GetRs485Interfaces().Single()).GetModelChildren().Single();

            // Device > Variables table, the page of the relay's own network variables.
            using var page = (ProgramRelayFBD.Views.VariablesNetworkPage)new ProgramRelayFBD.InfrastructureLayer.Details.VariablesPageFactory(project,
                Fake.Of<IVariableReferenceService>(), Array.Empty<ProgramRelayFBD.ApplicationLayer.ProjectSession.VariablesPageConfig>(),
                new ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.MappingParameterRepository(settings), settings).CreateNetworkVariablesPage(
                ProgramRelayFBD.DomainLayer.Factories.DefaultDataGridBehaviorFactory.Instance.GetNetworkVariablesPageBehavior(relay12.Architecture.GetNetworkDescriptions()),
                relay, new DocumentVariablesController(project.ManagerInfoVariables, settings));
            page.CreateControl();
            var grid = page.Controls.OfType<DataGridView>().Single();
            var empty = grid.Rows.Count;

            // Bool typed into the empty row is refused (the first commit's own check), the row staying as a variable of the project.
            grid.Rows[empty - 1].Cells[1].Value = VariableType.Bool;
            Assert.Throws<CompilerException>(() => grid.Rows[empty - 1].Cells["NameVariable"].Value = "nb");
            Assert.Equal(empty + 1, grid.Rows.Count);

            // Create new variable, and the next row typed into, make variables of the page's type.
            page.VariablesCommands.First().PerformClick();
            grid.Rows[grid.Rows.Count - 1].Cells["NameVariable"].Value = "n2";
            Assert.Equal(new[] { "nb", "Variable", "n2" }, relay.GetDeviceVariables().Select(variable => variable.Name));
        }

        /// <summary>A new Relay 12 project with its settings and what the device settings give the interface modules for it.</summary>
        private static (DeviceDescription Relay12, DrawingDocument Project, ProjectSettingsModelRepository Settings, Host Host) NewRelay12Project()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            var settings = new ProjectSettingsModelRepository();
            return (relay12, project, settings, new Host(relay12, new NetworkVariableController(project, settings)));
        }

        /// <summary>The pages of the variables table, as the table asks for them.</summary>
        private sealed class Pages : IVariablePageFactory
        {
            public List<object> Devices { get; } = new();

            public List<string> Kinds { get; } = new();

            public IVariablesTablePage CreateRamVariablesPage(DataGridBaseBehavior dataGridBehavior, VariablePageMode mode = VariablePageMode.Default) => null!;

            public IVariablesTablePage CreateServiceVariablesPage(bool isReadOnly) => null!;

            public IVariablesTablePage CreateNetworkVariablesPage(NetworkDataGridBaseBehavior dataGridBehavior, IRs485DeviceInfo deviceInfo,
                DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default)
            {
                Devices.Add(deviceInfo);
                Kinds.Add("network");
                return null!;
            }

            public IVariablesTablePage CreateRemoteNetworkVaraiblesPage(DataGridBaseBehavior dataGridBehavior, int slotNumber, IList<IRs485DeviceInfo> deviceInfos,
                DocumentVariablesController variablesController, VariablePageMode mode = VariablePageMode.Default)
            {
                Devices.AddRange(deviceInfos);
                Kinds.Add("remote");
                return null!;
            }

            public IVariablesTablePage CreateInputVariablesPage() => null!;

            public IVariablesTablePage CreateOutputVariablesPage() => null!;
        }

        /// <summary>What the device settings give the interface modules (InterfaceModuleHostAdapter) for one relay.</summary>
        private sealed class Host : IModuleInterfaceHost
        {
            private readonly DeviceDescription _description;
            private readonly IVariableCollectionController _controller;
            private uint _slots;

            public Host(DeviceDescription description, IVariableCollectionController controller)
            {
                _description = description;
                _controller = controller;
            }

            public DeviceDescription GetDeviceDescription() => _description;

            public IVariableCollectionController GetVariableCollectionController() => _controller;

            public NetworkVariableFunctionManager GetVariableFunctionManager() =>
                new(_description.MasterModbus.ReadFunctions, _description.MasterModbus.WriteFunctions);

            /// <summary>Each line takes the next slot.</summary>
            public uint GetFreeSlotNumber() => _slots++;

            public NCommand[] GetContextCommands(TreeNodeEx ownerNode) => Array.Empty<NCommand>();

            public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window? owner = null, IHyperLinkProcessor? hyperLinkProcessor = null) =>
                throw new InvalidOperationException(text);

            public void ShowNotification(string title, string message, Image image) { }

            public void ShowErrorMessageWithDetails(Exception exception, IWin32Window? owner = null) => throw exception;

            public void OnSlotNumberSwaped(INodeContainer sender, int oldNumber, int newNumber) { }

            public bool GetFreeModbusAddress(IRs485DeviceInfo deviceModel, VariableType variableType, IEnumerable<StorageDescription> storages, out uint register, out uint bit) =>
                throw new NotSupportedException();

            public string GetInitialNetDeviceLocalDirectory() => string.Empty;

            public object GetInterfaceDefaultSettings() => null!;

            public void SetInterfaceDefaultSettings(object data) { }

            public Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames) => Task.FromResult(fileNames);
        }
    }
}
