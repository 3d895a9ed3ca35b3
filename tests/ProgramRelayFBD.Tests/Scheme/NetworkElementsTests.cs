using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.ModbusDefinitions;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Tests.Devices;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// The net reading and net writing elements of a network variable (one that the relay gives a master on its RS-485
    /// line), dropped on the scheme, fit only a relay with the network areas, and the compiler's check of the areas takes
    /// the variable's register within them and refuses one past them; a drop of one is undone and redone. The relay's
    /// compiler builds a scheme that reads one network variable and writes another, the description's Modbus areas holding
    /// their registers.
    /// </summary>
    public class NetworkElementsTests
    {
        [Fact]
        public void NetReadingAndWritingOfANetworkVariable_PassTheChecksOfTheCompilerOnRelay12Only()
        {
            DeviceDescription relay8 = ShippedDevices.Load("relay8.tag"), relay12 = ShippedDevices.Load("relay12.tag");
            var (project, variable) = Relay12WithNetworkVariable(relay12);
            var model = variable.VariableModel;
            var check = new SeparatedNetStorageVariableCheckRule(relay12.Architecture.GetNetworkDescriptions());

            foreach (var asOutput in new[] { false, true })
            {
                // As a variable dropped on the scheme: the element first, then its variable once it is in the scheme.
                var element = (ElementNetReading)VariableElementFactory.Instance.CreateElementByVariableInfo(variable, asOutput);
                project.ActiveLayer.AddChild(element);
                ((IVariableDescriptorContainer)element).SetVariableDescriptor(null, variable);

                Assert.True(element.CheckCompatibility(relay12, out var error), error);
                Assert.False(element.CheckCompatibility(relay8, out _));
                check.Run(element);
            }
            model.Register = 64;
            Assert.Throws<CompilerException>(() => check.Run(project.ActiveLayer.Nodes.OfType<ElementNetReading>().First()));
        }

        [Fact]
        public async Task SchemeReadingOneNetworkVariableAndWritingAnother_BuildsForRelay12()
        {
            var relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            var context = SynchronizationContext.Current;
            using var view = new DrawingView(null, null, project, null, null);
            SynchronizationContext.SetSynchronizationContext(context);
            var settings = new ProjectSettingsModelRepository();
            var device = NewRelayOnItsLine();
            var elements = new List<ElementNetReading>();
            foreach (var (name, asOutput) in new[] { ("r", false), ("w", true) })
            {
                // As the network variables page makes a row: the variable at the device's first free register.
                var model = device.CreateVariableModel(VariableType.Int);
                model.Name = name;
                new GetFreeModbusAddressService().GetForSelfDevice(VariableType.Int, device.GetDeviceVariables().Select(NetworkVariableData.FromRs485Variable),
                    relay12.Architecture.GetNetworkDescriptions(), out var register, out _);
                model.Register = register;
                var variable = (NetworkVariableInfo)new NetworkVariableController(project, settings).AddVariableDescriptorFromModel(device, model, null!);
                var element = (ElementNetReading)VariableElementFactory.Instance.CreateElementByVariableInfo(variable, asOutput);
                project.ActiveLayer.AddChild(element);
                ((IVariableDescriptorContainer)element).SetVariableDescriptor(null, variable);
                elements.Add(element);
            }
            var from = elements[0].Ports.Nodes.OfType<PortConnection>().Single();
            var to = elements[1].Ports.Nodes.OfType<PortConnection>().Single();
            var wire = Connector.Factory.Create(new[] { from.Location, to.Location }, from, to, false);
            project.ActiveLayer.AddChild(wire);
            wire.ConnectTo(from, to);

            // Device > Write program: the relay's compiler builds the program.
            var answers = new Dictionary<string, object>();
            var form = WindowStandIn.Create<IFormView>(answers);
            var presenter = WindowStandIn.MainPresenter(form, ("_currentDeviceDescription", relay12), ("_projectSettingsModelRepo", settings),
                ("_mapVersions", new LoadDeviceVersionMapService().Load().ToList()));
            answers["Presenter"] = presenter;
            var facade = new MainPresenterFacade(presenter, project, null!, new GeneratorFacade(relay12), settings);
            var compiler = new Series200CompilerFactory(form, new GeneratorSeries200Factory(facade), settings, null!).CreateCompiler(view, relay12);
            var item = await compiler.CompilingAsync(new MemoryStream(), true, CancellationToken.None, null);

            // The variable read is the master's to write (its input area), the one written the master's to read (holding).
            Assert.Equal(new[] { StorageType.NetworkReading, StorageType.NetworkWriting },
                elements.Select(element => ((BaseVariableInfo)element.GetVariableDescriptors().Single()).GetRealVariable(item!.Program).Template.StorageType).ToArray());
        }

        [Fact]
        public void DropOfANetworkVariable_IsUndoneAndRedone()
        {
            foreach (var asOutput in new[] { false, true })
            {
                var (project, variable) = Relay12WithNetworkVariable(ShippedDevices.Load("relay12.tag"));
                var history = (HistoryManager)project.GetServiceOfType(typeof(HistoryManager));
                // As the main window hands the document's inserted nodes to it.
                project.EventSinkService.NodeInserted += args => _ = project.HandleNodeInsertedEvent(args.Child, null);
                // As a drop makes it: one step of the history, the element first, then its variable.
                history.StartTransaction(new GroupAction("Insert Element", project));
                var element = (ElementNetReading)VariableElementFactory.Instance.CreateElementByVariableInfo(variable, asOutput);
                project.ActiveLayer.AddChild(element);
                ((IVariableDescriptorContainer)element).SetVariableDescriptor(null, variable);
                history.Commit();

                history.Undo();
                Assert.Empty(project.ActiveLayer.Nodes.OfType<ElementNetReading>());
                history.Redo();
                Assert.Same(element, project.ActiveLayer.Nodes.OfType<ElementNetReading>().Single());
                Assert.Same(variable, ((ElementNetReading.PropertyElementNet)element.Property).VariableDescriptor);
            }
        }

        /// <summary>A Relay 12 project with a network variable of its own device, as the variables table makes it.</summary>
        private static (DrawingDocument, NetworkVariableInfo) Relay12WithNetworkVariable(DeviceDescription relay12)
        {
            var project = ProjectFactory.Create(relay12, new NoNetworkDevices(), null, null, null, null);
            var model = NewRelayOnItsLine().CreateVariableModel(VariableType.Int);
            model.Name = "net";
            model.Register = 63;
            var variable = new NetworkVariableInfo(model, project.UniqueId);
            model.VariableId = variable.UniqueId;
            project.ManagerInfoVariables.Add(variable);
            return (project, variable);
        }

        /// <summary>The relay on the RS-485 line on which it answers a master.</summary>
        private static Rs485DeviceModel NewRelayOnItsLine()
        {
            var line = new InterfaceRs485Model(new Rs485InterfaceSnapshot(Guid.NewGuid(), 2, null, "RS-485", null, 0, Rs485Mode.Slave,
                Rs485Protocol.ModbusRtu, Rs485Speed.Speed9600, Rs485StopBitsCount.One, Rs485Parity.None, Rs485DataBits.Eight, 1000, false), null);
            var device = new Rs485DeviceModel(new Rs485DeviceSnapshot(Guid.NewGuid(), 16, Rs485Mode.Client, false, false, null, 0, 0, 0, null,
                Guid.Empty, Guid.Empty, line.UniqueId, false, null, 2), null);
            line.GetModelChildren().Add(device);
            return device;
        }
    }
}
