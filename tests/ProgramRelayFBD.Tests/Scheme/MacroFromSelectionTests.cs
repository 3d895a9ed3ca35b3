/*
 * Builds macros from selected elements with MacroFromNodesCommandsBuilder, then checks the wiring,
 * replacement, copying and computed results of the ElementMacro instances that use them. The
 * builder is driven in a fixed order: AddVariables, PasteNodes, then RestoreElementLinks and
 * CreateInputsOutputs. GetResultAsync then yields commands which, executed against the project and
 * an instance, rewire the outer scheme around it. Stored macros live in a
 * DrawingDocumentRepository, which InitializeElementService reads when an instance is inserted or
 * replaced. The helpers create TON timers, connect a first output to an nth input, and make
 * initialized macro instances.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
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
    /// wires, so the macro's inputs and outputs are wired to the blocks inside, and the macro wired in their place is
    /// built with the blocks inside, each pin feeding the inner input that its wire fed.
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
            // This builds the chain source, first, second, target. Only the middle two are
            // selected, so the outer wires cross the selection boundary and the first-to-second
            // wire stays inside.
            Wire(document, source, first);
            Wire(document, first, second);
            Wire(document, second, target);
            first.Select();
            second.Select();

            var macro = MacroFactory.Instance.CreateEmptyMacro(new DeviceDescription());
            var builder = new MacroFromNodesCommandsBuilder(new NNodeList(new INNode[] { first, second }), macro, null!, new ProgressViewModel());
            builder.AddVariables();
            await builder.PasteNodes();
            // Only the macro's own document is checked, so the commands CreateInputsOutputs
            // prepares are never fetched or run.
            builder.RestoreElementLinks().CreateInputsOutputs();

            // There is one input and one output, one for each boundary wire.
            var input = Assert.Single(macro.ActiveLayer.Nodes.OfType<MacroInput>());
            var output = Assert.Single(macro.ActiveLayer.Nodes.OfType<MacroOutput>());
            // Both macro pins must be wired to a timer inside the macro.
            Assert.IsType<ElementTimerTON>(Assert.Single(input.Ports.Nodes.OfType<PortConnection>().Single().GetConnectedPort()).Shape);
            Assert.IsType<ElementTimerTON>(Assert.Single(output.Ports.Nodes.OfType<PortConnection>().Single().GetConnectedPort()).Shape);
        }

        [Fact]
        public async Task WiredMacroInstance_ReplacedByAnother_KeepsEveryWire()
        {
            var (macro, macros) = await StoredMacroOfOneBlock();
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var source = Block(document);
            var instance = Instance(document, macro);
            var target = Block(document);
            Wire(document, source, instance);
            Wire(document, instance, target);

            // The element's context menu: Replace macro element, as ContextCommandFactory runs it.
            var replacement = Instance(null, macro);
            await document.ReplaceMacroElement(instance, replacement, new InitializeElementService(macros));

            var wires = document.ActiveLayer.Nodes.OfType<Connector>().ToList();
            // Exactly the two original wires remain, and each now has the replacement at one end.
            Assert.Equal(2, wires.Count);
            Assert.All(wires, wire => Assert.Contains(replacement, new[] { wire.FromShape, wire.ToShape }));
        }

        [Fact]
        public async Task MacroDroppedTwiceFromTheLibrary_EachInstanceKeepsItsOwnMacro()
        {
            var (macro, macros) = await StoredMacroOfOneBlock();
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();

            // The library's master is a copy of the instance (GenerateMacroFromSelectionService); each drop copies the master.
            var master = (ElementMacro)Instance(null, macro).Clone();
            // Both drops come from one master, each with a new unique id.
            var drops = new[] { master, master }.Select(item => (ElementMacro)item.CloneWithNewUniqueId(new Hashtable())).ToList();
            foreach (var drop in drops)
            {
                document.ActiveLayer.AddChild(drop);
                // Each drop is added to the layer before it is initialized, as the library drop
                // does.
                await drop.OnInsertedElement(new InitializeElementService(macros));
            }

            // Every macro pin inside a drop names that drop's UniqueId as its parent, so the two
            // drops do not share one macro document.
            Assert.All(drops, drop => Assert.All(drop.MacroDocument.GetActiveLayerNodes().OfType<IMacroIO>(),
                io => Assert.Equal(drop.UniqueId, io.UniqueIdParentElement)));
        }

        [Fact]
        public async Task MacroMadeFromWiredBlocks_ComputesAsTheBlocksDid()
        {
            // OR(AND(I1, NOT I2), I3) on relay 8, the AND, NOT and OR made a macro as Ctrl+M makes it.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            // The current context is saved here and restored after the view is built. The awaits
            // below then resume on the test's own context, whatever constructing the view
            // installed.
            var context = SynchronizationContext.Current;
            using var view = new DrawingView(null, null, project, null, null);
            SynchronizationContext.SetSynchronizationContext(context);
            project.CreateInputsOutputs();
            // Take(3) relies on the layer listing I1, I2 and I3 first, in order.
            var pins = project.ActiveLayer.Nodes.OfType<BaseElementInput>().Take(3).ToList();
            var q1 = project.ActiveLayer.Nodes.OfType<BaseElementOutput>().First();
            // Each tuple holds the title, the block kind and the input count. Only NOT has one
            // input, and for it the third argument becomes true.
            var blocks = new[] { ("AND", FB.FbAnd, 2), ("NOT", FB.FbNot, 1), ("OR", FB.FbOr, 2) }.Select(block =>
            {
                var logic = new ElementLogic(block.Item1, new NPointF(0, 0), block.Item3 == 1, block.Item3, 1, 0, block.Item2);
                logic.Initialize();
                project.ActiveLayer.AddChild(logic);
                return logic;
            }).ToList();
            // The last argument picks the input pin. AND gets I1 and NOT I2, OR gets AND and I3,
            // and OR drives Q1.
            Wire(project, pins[0], blocks[0]);
            Wire(project, pins[1], blocks[1]);
            Wire(project, blocks[1], blocks[0], 1);
            Wire(project, blocks[0], blocks[2]);
            Wire(project, pins[2], blocks[2], 1);
            Wire(project, blocks[2], q1);
            blocks.ForEach(block => block.Select());
            var macroDevice = ShippedDevices.Load("macro.tag");
            var macro = MacroFactory.Instance.CreateEmptyMacro(macroDevice);
            var builder = new MacroFromNodesCommandsBuilder(new NNodeList(blocks.ToArray<INNode>()), macro, null!, new ProgressViewModel());
            builder.AddVariables();
            await builder.PasteNodes();
            // These commands replace the selected blocks in the project with a wired instance of
            // the macro.
            var commands = await builder.RestoreElementLinks().CreateInputsOutputs().GetResultAsync();
            var targets = new DeviceTargetRepository();
            targets.AddTarget(new DeviceTarget(macroDevice, null));
            var macros = new DrawingDocumentRepository(targets, new ProjectSettingsModelRepository());
            await macros.Store(macro);
            var instance = Instance(project, macro);
            await instance.OnInsertedElement(new InitializeElementService(macros));
            // Runs after the instance is initialized, so the instance's pins exist to be wired.
            foreach (var command in commands)
                command.Excecute(project, instance, new ProgressViewModel());
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(project.DeviceDescription), null, null, false);
            generator.Initialize();
            // The analyzer is made on a thread with a context, as the window's is.
            SynchronizationContext.SetSynchronizationContext(context);
            var item = await new DefaultSchemeAnalyzer(project, generator, macros, CancellationToken.None)
                .CreateProgramAsync(new AnalizeVariablesWithExternalReferencesOnly(new VariableWithExternalReferencesOnlySpecification()));

            // Each pass pushes the inputs' values where their elements come, as the simulation's pins push theirs, and takes Q1's.
            string Q1(string inputs)
            {
                // Input pins push 1 or 0 from their position in the string. Other elements give
                // null through "as", so IndexOf returns -1 and the element is built instead.
                // Traced: "100" gives NOT I2 = 1, AND 1, OR 1; "110" gives NOT 0, AND 0, OR 0.
                foreach (var element in item.Elements.Where(element => element != q1))
                    if (pins.IndexOf((element as BaseElementInput)!) is var pin && pin >= 0)
                        item.Program.Stack.PushValue(BitConverter.GetBytes(inputs[pin] - '0'));
                    else
                        new DefaultCompilerState().HandleBuildElement(element, item.Program, null!);
                // After every element except Q1 has run, the top of the stack holds Q1's value as
                // a four-byte integer.
                return BitConverter.ToInt32(item.Program.Stack.Pop().Value, 0).ToString();
            }
            // The plain scheme's results; a macro built without its blocks gave I3, and swapped pins would give 0 for "100".
            Assert.Equal("1001", string.Concat(new[] { "100", "110", "010", "001" }.Select(Q1)));
        }

        /// <summary>A macro made from a wired block, as Ctrl+M makes it, and stored in the project's macros.</summary>
        private static async Task<(Macro Macro, DrawingDocumentRepository Macros)> StoredMacroOfOneBlock()
        {
            // The selected block sits between two unselected ones, so the macro gets exactly one
            // input and one output.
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
            var targets = new DeviceTargetRepository();
            // The macro's device is registered as a target before the repository is made, and then
            // the macro is stored.
            targets.AddTarget(new DeviceTarget(macroDevice, null));
            var macros = new DrawingDocumentRepository(targets, new ProjectSettingsModelRepository());
            await macros.Store(macro);
            return (macro, macros);
        }

        private static ElementMacro Instance(DrawingDocument? document, Macro macro)
        {
            var instance = ElementMacro.Create(macro);
            // With no document the instance stays detached, for tests that place or copy it
            // themselves.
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

        internal static void Wire(DrawingDocument document, Element from, Element to, int pin = 0)
        {
            var output = from.Ports.Nodes.OfType<PortConnection>().First(p => p.TypePort == PortType.Output);
            // ElementAt picks the pin-th input port and throws if the element has fewer.
            var input = to.Ports.Nodes.OfType<PortConnection>().Where(p => p.TypePort == PortType.Input).ElementAt(pin);
            var connector = Connector.Factory.Create(new[] { output.Location, input.Location }, output, input, false);
            document.ActiveLayer.AddChild(connector);
            connector.ConnectTo(output, input);
        }
    }
}
