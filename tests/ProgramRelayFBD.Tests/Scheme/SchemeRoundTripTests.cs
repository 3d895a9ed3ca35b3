using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.Behaviors.PointsRules;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// A scheme of a relay's project as the editor makes it (an input and an output of the device, blocks from the library
    /// and the element toolbar, wires and a feedback wire): the analyzer and the elements build it into the program, a click
    /// on a block keeps its wires, a dragged block's wires still start and end at their pins and run in straight legs,
    /// deleting a block takes its wires and asks for a new build, a wire taken off the scheme leaves the input it fed, and the project's repository
    /// saves it and opens it again with every block and wire.
    /// </summary>
    public class SchemeRoundTripTests
    {
        [Fact]
        public async Task FeedbackWire_BuildsWithTheBlockItFeedsBack()
        {
            var (document, and, _) = Project();
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(document.DeviceDescription), null, null, false);
            generator.Initialize();

            var item = await new DefaultSchemeAnalyzer(document, generator, null!, CancellationToken.None)
                .CreateProgramAsync(new AnalizeVariablesWithExternalReferencesOnly(new VariableWithExternalReferencesOnlySpecification()));
            var state = new DefaultCompilerState();
            foreach (var element in item.Elements)
                state.HandleBuildElement(element, item.Program, null!);

            Assert.Contains(and, item.Elements);
            Assert.Equal(1, generator.UsedCountFB);
        }

        [Fact]
        public void ClickOnAWiredBlock_KeepsItsWires()
        {
            var (document, and, wires) = Project();

            and.Select();

            Assert.All(wires, wire => Assert.NotNull(wire.EndPlug.InwardPort));
            Assert.Same(wires.Last(), document.ActiveLayer.Nodes.Last());
        }

        [Fact]
        public void DraggedWiredBlock_KeepsItsWiresStartingAtTheirPins_InStraightLegs()
        {
            var (document, and, wires) = Project();
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new AtOnce());
            try
            {
                // The wires' points as the scheme's container tidies them once a block is moved.
                new ConnectorPointsService(document, new INService[] { document.EventSinkService }, new LineRule(new NormalRule()), true);
                and.Location = new NPointF(and.Location.X + 30, and.Location.Y + 40);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            Assert.All(wires, wire => Assert.Equal(wire.StartPlug.InwardPort.Location, wire.StartPoint));
            Assert.All(wires, wire => Assert.Equal(wire.EndPlug.InwardPort.Location, wire.EndPoint));
            // A leg within 1.25 of vertical or horizontal is straight, as the scheme's rule counts it; a wire bent in two
            // places after the move keeps no slanted leg.
            Assert.All(wires, wire => Assert.All(wire.Points.Zip(wire.Points.Skip(1), (from, to) => (from, to)),
                leg => Assert.True(Math.Abs(leg.from.X - leg.to.X) < 1.25f || Math.Abs(leg.from.Y - leg.to.Y) < 1.25f)));
        }

        /// <summary>Runs what is posted to it at once, as the window's own context runs it after the move.</summary>
        private sealed class AtOnce : SynchronizationContext
        {
            public override void Post(SendOrPostCallback callback, object state) => callback(state);
        }

        [Fact]
        public void DeletingAClickedBlock_TakesItsWiresAndRebuildsTheProgram()
        {
            var (document, and, _) = Project();
            var rebuilds = new Rebuilds();
            document.AttachToEvents();
            document.SetUpdateProgramService(rebuilds);
            and.Select();

            document.DeleteConnectors(new NNodeList { and });
            new NBatchDelete(document, new NNodeList { and }).Delete();

            Assert.Empty(document.ActiveLayer.Nodes.OfType<Connector>());
            Assert.True(rebuilds.Asked > 0);
        }

        [Fact]
        public void WireTakenOffTheScheme_LeavesTheInputItFed_AndRebuildsTheProgram()
        {
            var (document, and, wires) = Project();
            var rebuilds = new Rebuilds();
            document.AttachToEvents();
            document.SetUpdateProgramService(rebuilds);
            var input = Ports(and, PortType.Input).First(port => port.Plugs.Count > 0);

            // As a replaced macro's wires are taken off the layer before the new macro is wired.
            foreach (var wire in wires.Where(wire => wire.EndPlug.InwardPort == input))
                document.ActiveLayer.RemoveChild(wire);

            Assert.Empty(input.Plugs);
            Assert.True(rebuilds.Asked > 0);
        }

        [Fact]
        public async Task SchemeWithEveryElementKind_OpensAgainWithItsBlocksAndWires()
        {
            var (document, _, _) = Project();
            var blocks = new Element[]
            {
                Initialized(new ElementLogic("OR", new NPointF(0, 0), false, 2, 1, 0, FB.FbOr)),
                Initialized(new ElementLogic("NOT", new NPointF(0, 0), true, 1, 1, 0, FB.FbNot)),
                Initialized(new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>())),
                Initialized(new ElementConstant("5", 0)),
                VariableElementFactory.Instance.CreateWritingElement(string.Empty),
                VariableElementFactory.Instance.CreateReadingElement(string.Empty),
                ElementToBit.Create("x→B"), Initialized(new ElementToInt("x→I")), Initialized(new ElementToFloat("x→F")),
                ElementStoreFB.Create("Write to FB"), ElementLoadFB.Create("Read from FB", FB.Загрузить),
                Initialized(new ElementCompare("EQ", FB.FbCmpEqu)), Initialized(new ElementCompare("GT", FB.FbCmpGrt)),
                Initialized(new ElementCompare("CHK_INT32", FB.CHK_INT32)), Initialized(new ElementSEL("SEL"))
            };
            foreach (var block in blocks)
                document.ActiveLayer.AddChild(block);

            var opened = (await SavedAndOpened(document))!;

            Assert.Equal(Kinds(document), Kinds(opened));
            Assert.Equal(3, opened.ActiveLayer.Nodes.OfType<Connector>().Count(wire => wire.StartPlug.InwardPort != null && wire.EndPlug.InwardPort != null));
        }

        /// <summary>A device whose identifier has capitals (as GetCorrectDevValue maps old projects to): its project opens again.</summary>
        [Fact]
        public async Task ProjectOfADeviceWhoseIdentifierHasCapitals_OpensAgain()
        {
            var (document, _, _) = Project();
            document.DeviceDescription.Dev = "Relay8";

            Assert.NotNull(await SavedAndOpened(document));
        }

        /// <summary>The project saved, as File > Save stores it, and opened again from that store by another repository.</summary>
        internal static async Task<DrawingDocument?> SavedAndOpened(DrawingDocument document)
        {
            var targets = new DeviceTargetRepository();
            targets.AddTarget(new DeviceTarget(document.DeviceDescription, null));
            var saving = new DrawingDocumentRepository(targets, new ProjectSettingsModelRepository());
            await saving.Store(document);
            var opening = new DrawingDocumentRepository(targets, new ProjectSettingsModelRepository());
            opening.Deserialize(saving.Serialize());
            return await opening.LoadProjectDocumentWithoutVariableReferences(null!, null!);
        }

        /// <summary>
        /// A height typed in the properties panel: its converter gives a new holder, which the grid hands to the setter and reads
        /// back; the sheet takes the height, and a height below the scheme's content grows back to it.
        /// </summary>
        [Fact]
        public void SheetHeightTypedInThePropertiesPanel_ResizesTheSheet()
        {
            var (document, _, _) = Project();
            var height = TypeDescriptor.GetProperties(typeof(DrawingDocument.PropertyDocument))[nameof(DrawingDocument.PropertyDocument.HeightDocument)];
            var context = Fake.Of<ITypeDescriptorContext>(new Dictionary<string, object> { ["get_PropertyDescriptor"] = height, ["get_Instance"] = document.Property });
            var content = document.ActiveLayer.Nodes.OfType<Element>().Max(element => element.Bounds.Bottom);

            foreach (var (typed, sheet) in new[] { ("300", 300f), ("1", content) })
            {
                var holder = height.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, typed);
                height.SetValue(document.Property, holder);

                Assert.Same(holder, height.GetValue(document.Property));
                Assert.Equal(sheet, document.Bounds.Height);
            }
        }

        /// <summary>
        /// A constant's value and a retain variable's default value typed in the properties panel: the setter keeps the holder the
        /// grid hands (Mono's grid counts the edit, and marks the project changed, only when the getter then returns it), the
        /// block shows the value and the variable starts with it.
        /// </summary>
        [Fact]
        public void ValuesTypedInThePropertiesPanel_AreKeptAndShown()
        {
            var (document, _, _) = Project();
            var constant = Initialized(new ElementConstant("0", 0));
            var variable = new VariableInfo(VariableType.Int) { NameVariable = "v1", IsRetain = true };
            var reading = VariableElementFactory.Instance.CreateReadingElement(string.Empty);
            document.AddVariableDescriptor(variable);
            document.ActiveLayer.AddChild(constant);
            document.ActiveLayer.AddChild(reading);
            // The value's type as the scheme gives it to a constant put on it.
            ((ElementConstant.PropertyElementConstant)constant.Property).ValueType = VariableType.Int;
            ((ElementVariable.PropertyElementVar)reading.Property).VariableDescriptor = variable;

            foreach (var (owner, row) in new[] { (constant.Property, "Value"), (reading.Property, "DefaultValue") })
            {
                var property = TypeDescriptor.GetProperties(owner, true)[row];
                var context = Fake.Of<ITypeDescriptorContext>(new Dictionary<string, object> { ["get_PropertyDescriptor"] = property, ["get_Instance"] = owner });
                var holder = property.Converter.ConvertFrom(context, CultureInfo.InvariantCulture, "7");
                property.SetValue(owner, holder);

                Assert.Same(holder, property.GetValue(owner));
            }
            Assert.Equal("7", constant.Title);
            Assert.Equal(7L, Convert.ToInt64(variable.DefaultValue.Value));
        }

        private static string[] Kinds(DrawingDocument document) =>
            document.ActiveLayer.Nodes.OfType<Element>().Select(element => element.GetType().Name + " " + element.TypeFB).OrderBy(kind => kind).ToArray();

        private static T Initialized<T>(T element) where T : Element
        {
            element.Initialize();
            return element;
        }

        /// <summary>
        /// A new relay 8 project whose first input feeds an AND that feeds the first output and, by a feedback wire, its own
        /// second input.
        /// </summary>
        private static (DrawingDocument Document, ElementLogic And, Connector[] Wires) Project()
        {
            var description = ShippedDevices.Load("relay8.tag");
            var document = new DrawingDocument.Builder<DrawingDocument>(description)
                .SetInputsOutputsFactory(new InputOutputDefaultFactory(description)).AddServiceVariableDescriptors().GetResult();
            var input = ElementInput.Create(description.InputDescriptions[0], 0, new NPointF(0, 0),
                new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10f, null, default(VariableType), 10f));
            var output = ElementOutput.Create(description.OutputDescriptions[0], 0, new NPointF(200, 0),
                new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, 10f, default(VariableType), null, 10f));
            var and = Initialized(new ElementLogic("AND", new NPointF(100, 0), false, 2, 1, 1, FB.FbAnd));
            foreach (var element in new Element[] { input, output, and })
                document.ActiveLayer.AddChild(element);
            var andInputs = Ports(and, PortType.Input);
            var wires = new[]
            {
                Wire(document, Connector.Factory, Ports(input, PortType.Output)[0], andInputs[0]),
                Wire(document, FeedBackConnector.Factory, Ports(and, PortType.Output)[0], andInputs[1]),
                Wire(document, Connector.Factory, Ports(and, PortType.Output)[0], Ports(output, PortType.Input)[0])
            };
            return (document, and, wires);
        }

        /// <summary>Counts the scheme's requests to build the program again.</summary>
        private sealed class Rebuilds : IUpdateUserProgramService
        {
            public int Asked { get; private set; }

            public void SetNeedUpdateProgram() => Asked++;

            public Task CancelUpdateProgram() => Task.CompletedTask;
        }

        private static PortConnection[] Ports(Element element, PortType type) =>
            element.Ports.Nodes.OfType<PortConnection>().Where(port => port.TypePort == type).ToArray();

        private static Connector Wire(DrawingDocument document, IConnectorFactory factory, PortConnection from, PortConnection to)
        {
            var wire = (Connector)factory.Create(new[] { from.Location, to.Location }, from, to, false);
            document.ActiveLayer.AddChild(wire);
            wire.ConnectTo(from, to);
            return wire;
        }
    }
}
