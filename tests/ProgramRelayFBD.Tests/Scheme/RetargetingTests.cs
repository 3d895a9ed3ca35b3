/*
 * Re-targets one project from relay8 to relay12 and back. After each change it checks the pins and
 * wires, then saves and reopens one input pin through JSON. Retarget builds two rules: an
 * input-filter rule, and an InputOutputRule given the old relay's description and a lazily made
 * factory for the new one. It applies them with ChangeProjectPlatformService. The helpers find
 * pins by title or index and wire two single-port elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Proxies;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// Re-targeting a project to another relay of its group (File > change target): the scheme gets the new relay's pins,
    /// built by the input and output modules the descriptions name, and a wire between pins that both relays have stays
    /// while one from a pin that only the first has goes with it; the pins are saved and opened again through their modules.
    /// </summary>
    public class RetargetingTests
    {
        [Fact]
        public void Relay8ToRelay12AndBack_KeepsTheWireOnPinsBothHave_DropsTheOneOnAPinOnlyRelay12Has_AndThePinsSaveAndOpen()
        {
            DeviceDescription relay8 = ShippedDevices.Load("relay8.tag"), relay12 = ShippedDevices.Load("relay12.tag");
            var project = ProjectFactory.Create(relay8, new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            project.CreateInputsOutputs();
            // I1 and Q1 exist on both relays, so this wire must survive both changes.
            var wire = Connect(project, Pin<InputDynamicElement>(project, "I1"), Pin<OutputDynamicElement>(project, "Q1"));
            // The comment is set here so that, after all the changes and the save, it shows the
            // same pin object was carried through.
            Pin<InputDynamicElement>(project, "I1").Properties.Comment = "start";

            Retarget(project, relay12);
            Assert.Equal(relay12.InputDescriptions.Select(d => d.Title), Pins<InputDynamicElement>(project));
            Assert.Equal(relay12.OutputDescriptions.Select(d => d.Title), Pins<OutputDynamicElement>(project));
            // I7 exists only on relay12, so this wire must disappear on the way back.
            var dropped = Connect(project, Pin<InputDynamicElement>(project, "I7"), Pin<OutputDynamicElement>(project, "Q2"));

            Retarget(project, relay8);
            Assert.DoesNotContain(dropped, project.ActiveLayer.Nodes.OfType<NRoutableConnector>());
            Assert.Equal(relay8.InputDescriptions.Select(d => d.Title), Pins<InputDynamicElement>(project));
            Assert.Equal(relay8.OutputDescriptions.Select(d => d.Title), Pins<OutputDynamicElement>(project));
            // The original connector object remains, and it is attached to the I1 and Q1 found
            // after the change.
            Assert.Contains(wire, project.ActiveLayer.Nodes.OfType<NRoutableConnector>());
            Assert.Same(Pin<InputDynamicElement>(project, "I1"), wire.FromShape);
            Assert.Same(Pin<OutputDynamicElement>(project, "Q1"), wire.ToShape);

            var options = new JsonSerializerOptions { Converters = { new ElementConverter(), new PrimitiveConverter() } };
            // The proxy rebuilds the dynamic pin when the saved model is opened, and it is
            // disposed at the end of the test.
            using var modules = new DynamicInOutProxy();
            var json = JsonSerializer.Serialize(DrawingDocumentTranslator.To(Pin<InputDynamicElement>(project, "I1")), options);
            var opened = DrawingDocumentTranslator.From(JsonSerializer.Deserialize<BaseElementStoreModel>(json, options)!, new List<(Element, Guid)>(), modules);
            Assert.Equal("start", Assert.IsType<InputDynamicElement>(opened).Properties.Comment);
        }

        /// <summary>What File > change target runs once the new relay is picked (FormPresenter.ChangeTargetPlatform).</summary>
        private static void Retarget(DrawingDocument project, DeviceDescription target)
        {
            // Read before the change, so InputOutputRule gets the description of the relay being
            // left.
            var old = project.DeviceDescription;
            var rules = new IChangeTargetPlatformRule[]
            {
                new InputFilterPlatformRule(project),
                new InputOutputRule(project, new Descriptor(old), new Lazy<ExtendedInputOutputDeviceFactory>(() => new ExtendedInputOutputDeviceFactory(target)))
            };
            new ChangeProjectPlatformService().ChangeByRules(rules, target, project);
        }

        private static NRoutableConnector Connect(DrawingDocument project, Element from, Element to)
        {
            // Input and output pins each have exactly one port; Single throws on any other
            // element.
            var output = from.Ports.Nodes.OfType<PortConnection>().Single();
            var input = to.Ports.Nodes.OfType<PortConnection>().Single();
            var connector = Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, false);
            project.ActiveLayer.AddChild(connector);
            connector.ConnectTo(output, input);
            return connector;
        }

        private static T Pin<T>(DrawingDocument project, string title) where T : Element =>
            project.ActiveLayer.Nodes.OfType<T>().Single(e => e.Title == title);

        /// <summary>
        /// Sorting by Index gives the pins in the order the descriptions list them.
        /// </summary>
        private static IEnumerable<string> Pins<T>(DrawingDocument project) where T : Element, IDynamicElement =>
            project.ActiveLayer.Nodes.OfType<T>().OrderBy(e => e.Index).Select(e => e.Title).ToList();

        private sealed class Descriptor : IDeviceDescriptor
        {
            private readonly DeviceDescription _description;

            public Descriptor(DeviceDescription description) => _description = description;

            public DeviceDescription GetDeviceDescription() => _description;
        }
    }
}
