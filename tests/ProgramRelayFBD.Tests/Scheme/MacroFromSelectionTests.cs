using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Presenters;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// A macro made from selected blocks: selecting a block (which raises it and its wires above the others) keeps its
    /// wires, so the macro's inputs and outputs are wired to the blocks inside.
    /// </summary>
    public class MacroFromSelectionTests
    {
        [Fact]
        public async Task SelectedWiredBlocks_BecomeAMacroWhoseInputAndOutputAreWiredInside()
        {
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var source = Block(document);
            var first = Block(document);
            var second = Block(document);
            var target = Block(document);
            Wire(document, source, first);
            Wire(document, first, second);
            Wire(document, second, target);
            first.Select();
            second.Select();

            var macro = MacroFactory.Instance.CreateEmptyMacro(new DeviceDescription());
            var builder = new MacroFromNodesCommandsBuilder(new NNodeList(new INNode[] { first, second }), macro, null!, new ProgressViewModel());
            builder.AddVariables();
            await builder.PasteNodes();
            builder.RestoreElementLinks().CreateInputsOutputs();

            var input = Assert.Single(macro.ActiveLayer.Nodes.OfType<MacroInput>());
            var output = Assert.Single(macro.ActiveLayer.Nodes.OfType<MacroOutput>());
            Assert.IsType<ElementTimerTON>(Assert.Single(input.Ports.Nodes.OfType<PortConnection>().Single().GetConnectedPort()).Shape);
            Assert.IsType<ElementTimerTON>(Assert.Single(output.Ports.Nodes.OfType<PortConnection>().Single().GetConnectedPort()).Shape);
        }

        [Fact]
        public async Task WiredMacroInstance_ReplacedByAnother_KeepsEveryWire()
        {
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var inside = Block(document);
            Wire(document, Block(document), inside);
            Wire(document, inside, Block(document));
            inside.Select();
            var macroDevice = ShippedDevices.Load("macro.tag");
            var macro = MacroFactory.Instance.CreateEmptyMacro(macroDevice);
            var builder = new MacroFromNodesCommandsBuilder(new NNodeList(new INNode[] { inside }), macro, null!, new ProgressViewModel());
            builder.AddVariables();
            await builder.PasteNodes();
            builder.RestoreElementLinks().CreateInputsOutputs();
            document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var targets = new DeviceTargetRepository();
            targets.AddTarget(new DeviceTarget(macroDevice, null));
            var macros = new DrawingDocumentRepository(targets, new ProjectSettingsModelRepository());
            await macros.Store(macro);
            var source = Block(document);
            var instance = Instance(document, macro);
            var target = Block(document);
            Wire(document, source, instance);
            Wire(document, instance, target);

            // The element's context menu: Replace macro element, as ContextCommandFactory runs it.
            var replacement = Instance(null, macro);
            await document.ReplaceMacroElement(instance, replacement, new InitializeElementService(macros));

            var wires = document.ActiveLayer.Nodes.OfType<Connector>().ToList();
            Assert.Equal(2, wires.Count);
            Assert.All(wires, wire => Assert.Contains(replacement, new[] { wire.FromShape, wire.ToShape }));
        }

        private static ElementMacro Instance(DrawingDocument? document, Macro macro)
        {
            var instance = ElementMacro.Create(macro);
            instance.Initialize(null);
            document?.ActiveLayer.AddChild(instance);
            return instance;
        }

        private static ElementTimerTON Block(DrawingDocument document)
        {
            var block = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            block.Initialize();
            document.ActiveLayer.AddChild(block);
            return block;
        }

        private static void Wire(DrawingDocument document, Element from, Element to)
        {
            var output = from.Ports.Nodes.OfType<PortConnection>().First(p => p.TypePort == PortType.Output);
            var input = to.Ports.Nodes.OfType<PortConnection>().First(p => p.TypePort == PortType.Input);
            var connector = Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, false);
            document.ActiveLayer.AddChild(connector);
            connector.ConnectTo(output, input);
        }
    }
}
