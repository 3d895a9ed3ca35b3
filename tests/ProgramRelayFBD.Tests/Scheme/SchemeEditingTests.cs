using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Factories;
using Owen.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.DomainLayer.SchemeAnalyzer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Factories;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// Placing blocks: a block dropped from the library is a copy with parameters of its own; Write to FB takes the block
    /// picked in its Function block drop-down; a constant's value type is picked and shown by its name. Wiring: a line
    /// whose types differ is refused with the message that names the converter block, and the half-drawn wire is taken off;
    /// an integer joins a converter that takes it, a float a float block's pin and x→B, and Read and Write to FB join a line before their block is picked.
    /// </summary>
    public class SchemeEditingTests
    {
        [Fact]
        public void BlockCopiedFromTheLibrary_KeepsItsOwnParameters()
        {
            var master = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            master.Initialize();

            var copy = (ElementTimerTON)master.Clone();
            ((ElementTimerTON.PropertyElementTON)copy.Property).TimeImpulse.SetValue("5");

            Assert.NotSame(master.Property, copy.Property);
            Assert.Same(copy, copy.Property.ParentElement);
            Assert.Equal("0", ((ElementTimerTON.PropertyElementTON)master.Property).TimeImpulse.ToString());
        }

        [Fact]
        public void WriteToFb_TakesTheBlockPickedInItsDropDown()
        {
            var document = new DrawingDocument.Builder<DrawingDocument>(new DeviceDescription()).GetResult();
            var ton = new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>());
            ton.Initialize();
            document.ActiveLayer.AddChild(ton);
            var write = ElementStoreFB.Create("Write to FB");
            document.ActiveLayer.AddChild(write);
            var property = (ElementLoadFB.PropertyElementLoadFB)write.Property;

            // The property grid sets what the drop-down's editor returns.
            property.ReferenceToElement = (Element)new SchemeBlocks(ton).EditValue(new PickingFirst(), property.ReferenceToElement);

            Assert.Same(ton, property.ReferenceToElement);
        }

        /// <summary>The drop-down's editor with the scheme's blocks, which ElementBlockEditor finds in the main window's document.</summary>
        private sealed class SchemeBlocks : ElementVarStoreEditor
        {
            private readonly Element[] _blocks;

            public SchemeBlocks(params Element[] blocks) => _blocks = blocks;

            protected override IEnumerable GetElements(ITypeDescriptorContext context) => _blocks;
        }

        /// <summary>The grid's drop-down where the user clicks the first item.</summary>
        private sealed class PickingFirst : IServiceProvider, IWindowsFormsEditorService
        {
            public object GetService(Type serviceType) => serviceType == typeof(IWindowsFormsEditorService) ? this : null!;

            public void DropDownControl(Control control) => ((ListBox)control).SelectedIndex = 0;

            public void CloseDropDown() { }

            public DialogResult ShowDialog(Form dialog) => throw new NotSupportedException();
        }

        [Fact]
        public void ConstantsValueType_IsPickedFromTheTypesByTheirNames_AndShownByThem()
        {
            var project = Relay12();
            var constant = new ElementConstant("0", 0);
            constant.Initialize(null);
            project.ActiveLayer.AddChild(constant);
            // The property grid's row (the main window's grid wraps it): its drop-down, and the name picked in it.
            var row = TypeDescriptor.GetProperties(constant.Property, true)[nameof(ElementConstant.PropertyElementConstant.ValueType)];
            Assert.Equal(new[] { "Bool", "Int", "Float", "String" }, row.Converter.GetStandardValues().Cast<object>().Select(row.Converter.ConvertToString));
            foreach (var name in new[] { "Bool", "Float" })
            {
                row.SetValue(constant.Property, row.Converter.ConvertFromString(name));
                Assert.Equal(name, row.Converter.ConvertToString(row.GetValue(constant.Property)));
            }
        }

        [Fact]
        public void BitWiredIntoAnIntegerPin_GetsTheConvertersMessage_AndTheWireGoes()
        {
            var project = Relay12();
            using var view = new DrawingView(null, null, project, null, null);
            var toBit = ElementToBit.Create(ElementToBit.TitleToBool);
            var add = Initialized(new ElementAriphmetic("ADD", FB.FbAdd));

            var messages = Wire(project, toBit, add);

            Assert.Contains(messages, text => text.Contains("TO INT"));
            Assert.Empty(project.ActiveLayer.Nodes.OfType<Connector>());
        }

        [Fact]
        public void IntConstantWiredIntoTheToFloatConverter_Joins_AndIsSimulatedAsItsFloat()
        {
            var project = Relay12();
            using var view = new DrawingView(null, null, project, null, null);
            // As the element toolbar makes it.
            var constant = new ElementConstant("5", 5);
            constant.Initialize(null);
            var toFloat = Initialized(new ElementToFloat(ElementToFloat.TitleToFloat));

            Assert.Empty(Wire(project, constant, toFloat));
            Assert.Single(project.ActiveLayer.Nodes.OfType<Connector>());
            // Built as the simulation builds them, the constant pushing its value for the converter.
            var program = NewProgram();
            constant.Build(program, null!, null!);
            toFloat.Build(program, null!, null!);
            Assert.Equal(5f, BitConverter.ToSingle(program.Stack.Pop().Value, 0));
        }

        [Fact]
        public void IntConstantWiredIntoAnStFunctionsDwordInput_Joins()
        {
            var project = Relay12();
            using var view = new DrawingView(null, null, project, null, null);
            var constant = new ElementConstant("5", 5);
            constant.Initialize(null);
            // As the library's ST functions tab makes the block (LibraryPresenter.CreateStFunctionDocument).
            var function = new Function(Guid.NewGuid(), new[] { new FunctionInput("IN1", VariableType.Dword) },
                new FunctionOutput(VariableType.Dword), "SCALE", "SCALE := IN1;");
            var block = StFunctionElement.Create(function.Name, function.Id, StFunctionElementDirectorFactory.Create(function), function.LastModificationId);

            Assert.Empty(Wire(project, constant, block));
            Assert.Single(project.ActiveLayer.Nodes.OfType<Connector>());
        }

        [Fact]
        public void FloatLine_JoinsAFloatBlocksPin_AnIntOneGetsTheToFloatMessage_AndToBoolTakesIt()
        {
            var project = Relay12();
            using var view = new DrawingView(null, null, project, null, null);
            // As the element toolbar puts them on the scheme, made Float in the Value type row.
            ElementConstant Constant(VariableType type)
            {
                var constant = new ElementConstant("3", 3);
                constant.Initialize(null);
                project.ActiveLayer.AddChild(constant);
                ((ElementConstant.PropertyElementConstant)constant.Property).ValueType = type;
                return constant;
            }
            var floatConstant = Constant(VariableType.Float);
            var toBool = ElementToBit.Create(ElementToBit.TitleToBool);

            Assert.Empty(Wire(project, Constant(VariableType.Float), Initialized(new ElementAriphmetic("RANGE_FLT", FB.RANGE_FLT)))
                .Concat(Wire(project, floatConstant, toBool)));
            Assert.Contains(Wire(project, Constant(VariableType.Int), Initialized(new ElementCompare("CHK_INT32", FB.CHK_INT32))),
                text => text.Contains("TO FLOAT"));
            Assert.Equal(2, project.ActiveLayer.Nodes.OfType<Connector>().Count());
            var program = NewProgram();
            floatConstant.Build(program, null!, null!);
            toBool.Build(program, null!, null!);
            Assert.Equal(1u, BitConverter.ToUInt32(program.Stack.Pop().Value, 0));
        }

        [Fact]
        public void ReadAndWriteToFbWiredBeforeTheirBlockIsPicked_Join_AndRefuseAFieldOfAnotherTypeThanTheLine()
        {
            var project = Relay12();
            using var view = new DrawingView(null, null, project, null, null);
            var read = ElementLoadFB.Create("Read from FB", FB.Загрузить);
            var write = ElementStoreFB.Create("Write to FB");
            var ton = Initialized(new ElementTimerTON("TON", FunctionalBlocksDirector.From<ElementTimerTON>()));
            project.ActiveLayer.AddChild(ton);

            Assert.Empty(Wire(project, read, ElementToBit.Create(ElementToBit.TitleToBool))
                .Concat(Wire(project, Initialized(new ElementToFloat(ElementToFloat.TitleToFloat)), write)));
            Assert.Equal(2, project.ActiveLayer.Nodes.OfType<Connector>().Count());
            var property = (ElementLoadFB.PropertyElementLoadFB)write.Property;
            property.ReferenceToElement = ton;
            // The timer's one field, its integer preset, is refused for the float line, in the program's words.
            Assert.Equal(Properties.Resources.String198,
                Assert.Throws<InvalidOperationException>(() => property.NameVariable = Properties.Resources.String126).Message);
        }

        [Fact]
        public void AWiredOutputStartsASecondLine_AWiredInputTakesNone()
        {
            var project = Relay12();
            using var view = new DrawingView(null, null, project, null, null) { Size = new Size(100, 100) };
            var tool = new Connecting();
            view.Controller.Tools.Add(tool);
            ElementLogic And() => Initialized(new ElementLogic("AND", new NPointF(0, 0), false, 2, 1, 1, FB.FbAnd));
            NPort Pin(Element element, PortType type, int index) => element.Ports.Nodes.OfType<PortConnection>().Where(port => port.TypePort == type).ElementAt(index);
            var source = And();
            var target = And();
            Assert.Empty(Wire(project, source, target));

            Assert.True(tool.Joins(Pin(source, PortType.Output, 0), Pin(target, PortType.Input, 1)));
            Assert.False(tool.Joins(Pin(And(), PortType.Output, 0), Pin(target, PortType.Input, 0)));
        }

        [Fact]
        public void LoopWithoutADelayLine_TurnsItsLineOrangeWhenTheSchemeIsAnalysed()
        {
            // Relay 8: I1 to AND's first input, AND to Q1 and AND's output to its second input, the scheme's warning
            // service registered as its window registers it.
            var project = ProjectFactory.Create(ShippedDevices.Load("relay8.tag"), new NoNetworkDevices(), null, null, null, null);
            using var view = new DrawingView(null, null, project, null, null);
            project.ServiceManager.AddService(new WarningElementService(project));
            project.CreateInputsOutputs();
            var and = Initialized(new ElementLogic("AND", new NPointF(0, 0), false, 2, 1, 1, FB.FbAnd));
            project.ActiveLayer.AddChild(and);
            MacroFromSelectionTests.Wire(project, project.ActiveLayer.Nodes.OfType<BaseElementInput>().First(), and);
            MacroFromSelectionTests.Wire(project, and, project.ActiveLayer.Nodes.OfType<BaseElementOutput>().First());
            MacroFromSelectionTests.Wire(project, and, and, 1);
            var generator = new GeneratorDefault(new DefaultGeneratorParametersFactory(project.DeviceDescription), null, null, false);
            generator.Initialize();

            // The analysis that follows each edit, made on the window's thread, whose loop runs in turn what it posts.
            var context = SynchronizationContext.Current;
            var window = new Simulation.SimulationTests.WindowQueue();
            SynchronizationContext.SetSynchronizationContext(window);
            try
            {
                var analysis = new DefaultSchemeAnalyzer(project, generator, null!, CancellationToken.None)
                    .CreateProgramAsync(new AnalizeVariablesWithExternalReferencesOnly(new VariableWithExternalReferencesOnlySpecification()));
                Assert.True(SpinWait.SpinUntil(() => { window.Run(); return analysis.IsCompleted; }, TimeSpan.FromMinutes(1)));
                analysis.GetAwaiter().GetResult();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }

            var loop = project.ActiveLayer.Nodes.OfType<Connector>().Single(wire => wire.FromShape == and && wire.ToShape == and);
            Assert.Equal(Color.Orange, loop.Style.StrokeStyle.Color);
        }

        /// <summary>The scheme's connector tool, asked whether a line may start at one pin and end at another.</summary>
        private sealed class Connecting : NMyCreateConnectorTool
        {
            public Connecting() : base(null!) { }

            public bool Joins(NPort from, NPort to) => ValidateFromPort(from) && ValidateToPort(to);
        }

        private static DrawingDocument Relay12() =>
            ProjectFactory.Create(ShippedDevices.Load("relay12.tag"), new NoNetworkDevices(), null, null, null, null);

        /// <summary>A program as the simulation builds one, for elements to be built into.</summary>
        private static ProgramCode NewProgram() => new GeneratorDefault(new DefaultGeneratorParametersFactory(new DeviceDescription()), null,
            new DetermineVariableStorageByReferences(), false).CreateProgram();

        private static T Initialized<T>(T element) where T : Element
        {
            element.Initialize();
            return element;
        }

        /// <summary>
        /// Wires the first output of one element to the first input of another on a viewed scheme, as the user draws it, and
        /// returns the texts of the messages shown, each answered as the user answers it.
        /// </summary>
        private static List<string> Wire(DrawingDocument project, Element source, Element target)
        {
            project.ActiveLayer.AddChild(source);
            project.ActiveLayer.AddChild(target);
            var from = source.Ports.Nodes.OfType<PortConnection>().First(port => port.TypePort == PortType.Output);
            var to = target.Ports.Nodes.OfType<PortConnection>().First(port => port.TypePort == PortType.Input);
            var wire = Connector.Factory.Create(new[] { from.Location, to.Location }, from, to, false);
            project.ActiveLayer.AddChild(wire);
            var messages = new List<string>();
            using var answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += (sender, args) =>
            {
                foreach (var message in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.AddRange(Presentation.MainWindowSteps.Texts(message));
                    message.DialogResult = DialogResult.OK;
                }
            };
            answer.Start();
            wire.ConnectTo(from, to);
            return messages;
        }
    }
}
