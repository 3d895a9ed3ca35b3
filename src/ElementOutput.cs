/*
 * Output element bound to one relay output by its index. Its output-variable descriptor is not
 * serialized, so every path that creates an element (Create, FromSnapshot, binary deserialization)
 * builds it again. At compile time it pops the value computed upstream from the program stack,
 * stores it as the simulation value of the real output variable and emits a constant carrying
 * typeFB and that variable's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using Owen.Compiling;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
	[Serializable]
	public class ElementOutput: BaseElementOutput
	{
		/// <summary>
		/// Zero-based output number that also sets the default execution order to index + 1.
		/// </summary>
		protected int indexOutput;
	    internal int IndexOutput => indexOutput;
        [NonSerialized]
		protected BaseVariableInfo _outputVariableInfo;

        public ElementOutput()
		{
		}

        /// <summary>
        /// A negative orderExecution means none was given, e.g. indexOutput 3 gets order 4; a null
        /// description becomes String64 followed by the title.
        /// </summary>
        protected ElementOutput(string title, string description, int indexOutput, NPointF pointTopLeft, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector, int orderExecution = -1) 
            : base(title, buildDirector, pointTopLeft, false, FB.Выход)
        {
            this.indexOutput = indexOutput;
            descriptor = description ?? Properties.Resources.String64 + title;
            this.orderExecution = orderExecution < 0 ? indexOutput + 1 : orderExecution;
        }
        protected ElementOutput(int indexOutput, NPointF pointTopLeft, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector)
            : base(pointTopLeft, buildDirector, false, FB.Выход)
        {
            this.indexOutput = indexOutput;
            descriptor = Properties.Resources.String64 + title;
            this.orderExecution = indexOutput + 1;
        }

	    /// <summary>
	    /// Index and execution order are taken from the snapshot as saved rather than recomputed.
	    /// </summary>
	    protected ElementOutput(ElementOutputSnapshot snapshot, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector) 
            :base(snapshot.ElementSnapshot, buildDirector)
	    {
            defaultValue = 0;
	        indexOutput = snapshot.Index;
            orderExecution = snapshot.OrderExecution;
	    }

        /// <summary>
        /// The variable is Аналоговый only for an analog pin and Двоичный for any other pin type;
        /// it and the property are set before Initialize runs.
        /// </summary>
        public static ElementOutput Create(InOutDescription outputDescription, int indexOutput, NPointF pointTopLeft, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector)
		{
            ElementOutput element = new ElementOutput(outputDescription.Title, outputDescription.Description, indexOutput, pointTopLeft, buildDirector) {
				DefaultValue  = 0
			};
			element.property = new Element.PropertyElement(element);
			element._outputVariableInfo = new OutputVariableInfo(indexOutput)
            {
				NameVariable = element.title,
				TypeVariable = outputDescription.PinType == Owen.ProgrammableRelay.VariableType.Аналоговый
					? Owen.ProgrammableRelay.VariableType.Аналоговый
					: Owen.ProgrammableRelay.VariableType.Двоичный
			};
			element.Initialize();
			return element;
		}

		/// <summary>
		/// Both the director and the variable take their type from the snapshot's single Input
		/// port, so a restored output keeps its wired type.
		/// </summary>
		internal static ElementOutput FromSnapshot(ElementOutputSnapshot snapshot)
		{
            var variableType = snapshot.ElementSnapshot.Ports
				.Single(item => item.TypePort == PortType.Input)
				.TypeLine;
            var director = new InputOutputDirector(ProgramRelayFBD.Factories.ElementBuilder.Instance,
                ElementBlock.FontName, snapshot.ElementSnapshot.FontSize, variableType, null);
            ElementOutput element = new ElementOutput(snapshot, director);
            element.property = new Element.PropertyElement(element, snapshot.ElementSnapshot);
            element._outputVariableInfo = new OutputVariableInfo(snapshot.Index)
            {
                NameVariable = element.title,
                TypeVariable = variableType
            };
			element.InitializeBySnapshot(snapshot.ElementSnapshot);
			return element;
		}

        public ElementOutputSnapshot CreateSnapshot()
        {
            return new ElementOutputSnapshot(
                CreateElementSnapshot(),
                indexOutput,
                orderExecution);
        }

        [Obsolete]
        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
		{
		  OnDeserialized();
		}

      /// <summary>
      /// Rebuilds the unserialized descriptor from title, index and port types; virtual so
      /// subclasses can rebuild their own.
      /// </summary>
      [Obsolete]
      protected virtual void OnDeserialized()
        {
            _outputVariableInfo = new OutputVariableInfo(indexOutput)
            {
                NameVariable = title,
                TypeVariable = GetVariableTypeFromPorts(Ports)
            };
        }

        /// <summary>
        /// Offers no context menu entries.
        /// </summary>
        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            yield break;
        }

		protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, ISynchronizationContext context)
		{
			// The value to output must already be on top of program.Stack; popping consumes it.
			StackCell valueStack = program.Stack.Pop();
			BaseVariable stackOut = _outputVariableInfo.GetRealVariable(program);
			stackOut.SetSimulationValue(valueStack.Value);
			Owen.Compiling.Export.ConstantElement<int>.Create(typeFB, stackOut.Id).Build(program, compiler, context);
		}

        /// <summary>
        /// Yields exactly one descriptor, taken from GetVariableDescriptor so subclasses can
        /// substitute it.
        /// </summary>
        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return GetVariableDescriptor();
        }

        protected internal virtual IVariableDescriptor GetVariableDescriptor()
        {
            return _outputVariableInfo;
        }
    }
}
