using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AQteck.InterfaceRs485.Models;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ModbusDefinitions;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// The net reading and net writing elements of a network variable (one that the relay gives a master on its RS-485
    /// line), dropped on the scheme, fit only a relay with the network areas, and the compiler's check of the areas takes
    /// the variable's register within them and refuses one past them; a drop of one is undone and redone.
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
            var line = new InterfaceRs485Model(new Rs485InterfaceSnapshot(Guid.NewGuid(), 2, null, "RS-485", null, 0, Rs485Mode.Slave,
                Rs485Protocol.ModbusRtu, Rs485Speed.Speed9600, Rs485StopBitsCount.One, Rs485Parity.None, Rs485DataBits.Eight, 1000, false), null);
            var device = new Rs485DeviceModel(new Rs485DeviceSnapshot(Guid.NewGuid(), 16, Rs485Mode.Client, false, false, null, 0, 0, 0, null,
                Guid.Empty, Guid.Empty, line.UniqueId, false, null, 2), null);
            line.GetModelChildren().Add(device);
            var model = device.CreateVariableModel(VariableType.Int);
            model.Name = "net";
            model.Register = 63;
            var variable = new NetworkVariableInfo(model, project.UniqueId);
            model.VariableId = variable.UniqueId;
            project.ManagerInfoVariables.Add(variable);
            return (project, variable);
        }

    }
}
