using System.Linq;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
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
