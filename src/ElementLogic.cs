/*
 * Represents a multi-input logic function block on the diagram, such as OR, AND, Xnor or XOR, and
 * builds its pins through a SimpleFunctionsDirector. At compile time it emits the block's code,
 * and during simulation it shows the value the block leaves on the program stack. Instances come
 * from the public constructor, from a snapshot through FromSnapshot, or from binary
 * deserialization. Each of these paths rebuilds the director from the number of input ports, and
 * CreateSnapshot writes the ports, default value and block type back out.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.Serialization;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Functions;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using Simulator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using ShapeCollection = System.Collections.Generic.IList<Nevron.Diagram.NShape>;

namespace ProgramRelayFBD
{
    [Serializable]
    public sealed class ElementLogic : Element
    {
        public ElementLogic() { }

        /// <summary>
        /// Number of input pins, fixed at construction; OnDeserialized reads it again to rebuild
        /// the director with the same pin count.
        /// </summary>
        private readonly int countInputs;
        private readonly int countOutputs;

        /// <summary>
        /// All input pins and the output pin start as VariableType.Unknown, and countInputs sets
        /// how many inputs the director creates, so 3 gives three Unknown inputs.
        /// </summary>
        public ElementLogic(string title, NPointF pointTopLeft,
            bool isInvertOutput, int countInputs, int countOutputs, object defaultValue, FB typeFB)
            : base(title, CreateDirector(Enumerable.Range(0, countInputs).Select(_ => VariableType.Unknown), VariableType.Unknown), pointTopLeft, isInvertOutput, typeFB)
        {
            this.countInputs = countInputs;
            this.countOutputs = countOutputs;

            this.defaultValue = defaultValue;

            groupName = Resources.String98;

            // Only the four listed block types get a descriptor text; any other FB leaves
            // descriptor untouched.
            switch (TypeFB)
            {
                case FB.OR:
                    descriptor = Resources.String99 + " " + Resources.String10;
                    break;
                case FB.AND:
                    descriptor = Resources.String99 + " " + Resources.String11;
                    break;
                case FB.Xnor:
                    descriptor = Resources.String99 + " " + Resources.String12;
                    break;
                case FB.XOR:
                    descriptor = Resources.String99 + " " + Resources.String13;
                    break;
                default:
                    break;
            };

            property = new PropertyElement(this);
        }

		/// <summary>
		/// Input and output counts are not stored in the snapshot but counted from its saved ports,
		/// so a snapshot with two Input ports yields countInputs = 2.
		/// </summary>
		private ElementLogic(ElementLogicSnapshot snapshot, Factories.ElementBaseDirector director)
			: base(snapshot.ElementSnapshot, director)
		{
			countInputs = snapshot.ElementSnapshot.Ports.Count(item => item.TypePort == PortType.Input);
			countOutputs = snapshot.ElementSnapshot.Ports.Count(item => item.TypePort == PortType.Output);
			defaultValue = snapshot.PinDefaultValue;
			groupName = Resources.String98;
			property = new PropertyElement(this, snapshot.ElementSnapshot);
		}

		/// <summary>
		/// The director is built first, with one Unknown input per saved Input port, because the
		/// base constructor takes it; InitializeBySnapshot then restores the rest once the object
		/// exists.
		/// </summary>
		internal static ElementLogic FromSnapshot(ElementLogicSnapshot snapshot)
		{
			var director = CreateDirector(Enumerable.Range(0, snapshot.ElementSnapshot.Ports.Count(item => item.TypePort == PortType.Input)).Select(_ => VariableType.Unknown), VariableType.Unknown);
			var value = new ElementLogic(snapshot, director);
			value.InitializeBySnapshot(snapshot.ElementSnapshot);
			return value;
		}

		internal ElementLogicSnapshot CreateSnapshot() => new ElementLogicSnapshot(CreateElementSnapshot(), defaultValue, typeFB);

		/// <summary>
		/// After binary deserialization the director is rebuilt from the restored countInputs, the
		/// same way the constructors build it.
		/// </summary>
		[OnDeserialized]
        [Obsolete]
        private void OnDeserialized(StreamingContext sc)
        {
            _buildDirector = CreateDirector(Enumerable.Range(0, countInputs).Select(_ => VariableType.Unknown), VariableType.Unknown);
		}

		private static IEnumerable<Factories.ElementBuilders.InputDescription> GetInputDescriptors(IEnumerable<VariableType> pinTypes) =>
			pinTypes.Select(item => new Factories.ElementBuilders.InputDescription(string.Empty, item, true, null, true));

        /// <summary>
        /// Runs after the block's code in simulation: it takes the result from the top of the
        /// stack, shows it in the first output value shape if there is one, and pushes it back so
        /// later blocks see the same stack depth.
        /// </summary>
        public override void SimulationOutput(ProgramCode program, ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            StackCell popcell = program.Stack.Pop();

            if (OutputValueShapes.Count > 0)
            {
                var shape = OutputValueShapes[0];

                // For a Bool shape only bit 0 is kept, so a cell holding 3 becomes 1 and one
                // holding 2 becomes 0. The masked cell, not the raw one, is what gets pushed back,
                // and the cell must hold at least four bytes.
                if (shape.TypeValue == VariableType.Bool)
                {
                    popcell = new StackCell(BitConverter.GetBytes(BitConverter.ToUInt32(popcell.Value, 0) & 0x00000001), popcell.ToString());
                }

                // The byte array is captured before posting so that the deferred update uses this
                // result; the shape is changed through the synchronization context, not directly.
                byte[] value = popcell.Value;
                context.Post(() =>
                {
                    shape.SetNewValue(value);
                    shape.Visible = true;
                });
            }

            program.Stack.PushCell(popcell);
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            // Emits the block's own code from the Methods.Blocks table, then records the block
            // type in the program.
            Methods.Blocks[typeFB](program, null);
            program.AddFunctionalBlockToCode(typeFB);

            // For Xnor a Not follows the block when the first port's line is Discret, or when that
            // child is missing or not a PortConnection, because null falls back to Discret; any
            // other line type gets no Not.
            if (typeFB == FB.Xnor)
            {
                var connectorFirst = Ports.GetChildAt(0) as PortConnection;
                if ((connectorFirst?.TypeLine ?? VariableType.Discret) == VariableType.Discret)
                {
                    Methods.Blocks[FB.Not](program, null);
                    program.AddFunctionalBlockToCode(FB.Not);
                }
            }
        }

        public override string ToString() => $"{GetType().Name} {typeFB.ToString()}";

        /// <summary>
        /// The help key is the full type name plus the block type, for example
        /// "ProgramRelayFBD.ElementLogic[AND]"; when the key is absent the result is null.
        /// </summary>
        internal override string GetUrlHelp(IDictionary<string, string> helpPages)
            => helpPages.TryGetValue($"{GetType().FullName}[{typeFB}]", out var url)
            ? url : null;

        /// <summary>
        /// Every input gets an empty name and its given type, and the single output has an empty
        /// name and is created as a floating port.
        /// </summary>
        private static Factories.ElementBaseDirector CreateDirector(IEnumerable<VariableType> inputPinTypes, VariableType outputPinType = VariableType.Unknown) =>
            new Factories.SimpleFunctionsDirector(Factories.ElementBuilder.Instance, GetInputDescriptors(inputPinTypes),
                new Tuple<string, VariableType>(string.Empty, outputPinType), isFloatingOutputPort: true);
    }
}
