/*
 * Diagram elements that read (ElementLoadFB) or write (ElementStoreFB) one variable of a
 * functional-block element they are linked to. The nested PropertyElementLoadFB takes the link
 * from the element's linked-elements list. It keeps the chosen variable as an index into the
 * block's load or store name list, and its setters retype the element's ports to that variable's
 * type. Elements come from Create or FromSnapshot, each pairing a port-shaping director with
 * Initialize or InitializeBySnapshot; binary deserialization instead rebuilds the director and
 * recovers the index. BuildToProgram checks link and index, then hands the block instance and
 * index to the generator for typeFB.
 */
using Nevron;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Owen.Compiling;
using Owen.General;
using Simulator;

namespace ProgramRelayFBD
{
	[Serializable]
	public class ElementLoadFB: Element, IBuilderContract
	{
        /// <summary>
        /// Label shape under the element that shows the linked block during simulation; it is not
        /// serialized and is null until CreateValueShapes runs, which is why every use checks it
        /// first.
        /// </summary>
        [NonSerialized]
        protected ShapeValue _shapeCount;

        internal override string GetStyleName()
        {
            return "WHITE";
        }

        public ElementLoadFB()
		{		}

        protected ElementLoadFB(string title, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector, FB typeFb)
            : base(title, buildDirector, NPointF.Empty, false, typeFb)
        {
        }
        protected ElementLoadFB(ElementLoadFbSnapshot snapshot, ProgramRelayFBD.Factories.ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            property = new PropertyElementLoadFB(this, snapshot);
        }

		/// <summary>
		/// Builds a new load element whose director gives it no inputs and one output of type
		/// Единый; the output is retyped once a variable is chosen through NameVariable.
		/// </summary>
		internal static ElementLoadFB Create(string title, FB typeFb)
		{
            ElementLoadFB element = new ElementLoadFB(title, CreateDirector(outputPortType: VariableType.Единый), typeFb);
            element.Initialize();
			element.descriptor = Properties.Resources.String94;
			element.property = new PropertyElementLoadFB(element);
			return element;
		}

        /// <summary>
        /// Restores an element from a snapshot, taking the output type from the snapshot's one
        /// Output port so the port keeps the type of the variable chosen earlier; Single throws if
        /// the snapshot has none or several.
        /// </summary>
        internal static ElementLoadFB FromSnapshot(ElementLoadFbSnapshot snapshot)
        {
            ElementLoadFB element =
                new ElementLoadFB(
                    snapshot,
                    CreateDirector(
                        outputPortType: snapshot.ElementSnapshot.Ports
                            .Single(item => item.TypePort == PortType.Output)
                            .TypeLine));
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Stores the base element state with the chosen variable index and the ids of the linked
        /// elements, which is how the block link reaches the snapshot.
        /// </summary>
        public ElementLoadFbSnapshot CreateSnapshot()
        {
            PropertyElementLoadFB property = (PropertyElementLoadFB)this.property;
            return new ElementLoadFbSnapshot(
                CreateElementSnapshot(),
                property.IndexVariable,
                GetLinkedElements().Select(item => item.UniqueId));
        }

        /// <summary>
        /// After binary deserialization the director is rebuilt with the default Единый output; the
        /// real variable type is put on the port in OnAfterDeserialized.
        /// </summary>
        [OnDeserialized]
        [Obsolete]
		private void OnDeserialized(StreamingContext sc)
		{
		    _buildDirector = CreateDirector(outputPortType: VariableType.Единый);
		}

		/// <summary>
		/// Compilation fails with a CompilerException naming this element when no ElementBlock is
		/// linked or no variable is chosen (negative index).
		/// </summary>
		protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler container, ISynchronizationContext context)
		{
            PropertyElementLoadFB property = (PropertyElementLoadFB)this.property;
			ElementBlock elementBlock = (ElementBlock) property.ReferenceToElement;
			if (elementBlock == null)
				throw new CompilerException(Properties.Resources.String95, new Element[] { this });
			if (property.IndexVariable < 0)
				throw new CompilerException(Properties.Resources.String96, new Element[] { this });
			// The builder registered for typeFB returns the block instance, and the generator for
			// typeFB receives it with the variable index; an InvalidOperationException from either
			// becomes a CompilerException with an added hint to create the connected block.
			try
			{
				var instanceBlock = (FunctionalBlockInstance)BuilderFactory.Builders[typeFB](program, this);
				Methods.Blocks[typeFB](program, new object[] { instanceBlock, property.IndexVariable });
			}
			catch (InvalidOperationException ex)
			{
				throw new CompilerException(ex.Message + "<br/>" + Properties.Resources.ShouldCreateConnectedBlock, new INNode[] { this });
			}
			// The label text is set through the synchronization context and shows the linked
			// block's string form.
			if (_shapeCount != null)
				context.Post(() => _shapeCount.SetNewText("FB = " + elementBlock));
		}

		/// <summary>
		/// Adds a transparent, centered, hidden pin shape 4 units high right under the main
		/// primitive and as wide as it; SimulationOutput makes it visible.
		/// </summary>
		internal override void CreateValueShapes(NNodeList shapes, FormatValue formatValue, INServiceProvider serviceProvider)
		{
			base.CreateValueShapes(shapes, formatValue, serviceProvider);
			NRectangleF rect = GetMainPrimitiveWidth();
			NRectangleF rectTypeName = new NRectangleF(rect.X, rect.Bottom, rect.Width, 4);
			_shapeCount = CreatePinShape(rectTypeName, System.Drawing.Color.OrangeRed, VariableType.Единый, formatValue, serviceProvider);
			_shapeCount.Style.FillStyle = new NColorFillStyle(System.Drawing.Color.Transparent);
			_shapeCount.Style.TextStyle.StringFormatStyle.HorzAlign = HorzAlign.Center;
			_shapeCount.AlignmentValue = System.Windows.Forms.HorizontalAlignment.Left;
			_shapeCount.Visible = false;
			shapes.Add(_shapeCount);
		}

		/// <summary>
		/// NameVariable is pushed first and ReferenceToElement second, both before the base state,
		/// so LoadElementState, which lets the base pop first, gets them back in reverse order.
		/// </summary>
		protected internal override void SaveElementState(StateMemento memento)
		{
			var values = memento.Values;
          PropertyElementLoadFB property = (PropertyElementLoadFB)Property;
          values.Push(property.NameVariable);
			values.Push(property.ReferenceToElement);
			base.SaveElementState(memento);
		}

		protected internal override void LoadElementState(StateMemento memento)
		{
			base.LoadElementState(memento);
            PropertyElementLoadFB property = (PropertyElementLoadFB)this.property;
        var values = memento.Values;
          // The link is restored before the name because the NameVariable setter looks the name up
          // in the linked block and does nothing when no block is linked.
          property.GetType().GetProperty("ReferenceToElement")?.SetValue(property, values.Pop());
         property.NameVariable = values.Pop().ToString();
		}

        /// <summary>
        /// Reveals the label on the UI context before the base simulation output runs.
        /// </summary>
        public override void SimulationOutput(ProgramCode program, Owen.Compiling.ICompiler compiler, ISynchronizationContext context)
		{
			if (_shapeCount != null)
				context.Post(() => _shapeCount.Visible = true);
			base.SimulationOutput(program, compiler, context);
		}

		/// <summary>
		/// Adds the linked block and its output variable to the compiler's analysis unless nothing
		/// is linked or the block is already in data.ListElements; the block's single output port
		/// is recorded in HandledPorts.
		/// </summary>
		protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
		{
		  Element element = ((PropertyElementLoadFB) Property).ReferenceToElement;
			if (element == null)
				yield break;
			if (data.ListElements.IndexOf(element) >= 0)
				yield break;
			PortConnection port = element.Ports.Nodes
				.OfType<PortConnection>().Single(item => item.TypePort == PortType.Output);
			ElementVariable varTo;
			ElementVariable varFrom;
			data.GetVariables(port, port.TypeLine, out varTo, out varFrom, true);
			data.HandledPorts.Add(port);
			yield return element;
			yield return varFrom;
		}

		/// <summary>
		/// Removing this element marks the containing document's compiled program as out of date.
		/// </summary>
		internal override void OnRemovingElement()
		{
	      if (Drawing is DrawingDocument document)
	        document.SetNeedUpdateProgram();
		}

		/// <summary>
		/// Answers builder queries: ValueType gives the linked block (null if the link is not an
		/// ElementBlock), Value the variable index; any other name throws NotSupportedException.
		/// </summary>
		public object GetValueToBuilder(string nameProperty, IProgram program)
		{
          PropertyElementLoadFB property = (PropertyElementLoadFB)Property;
            switch (nameProperty)
			{
				case "ValueType":
                    return property.ReferenceToElement as ElementBlock;
				case "Value":
                    return property.IndexVariable;
				default:
					throw new NotSupportedException(string.Format(Properties.Resources.String473, nameProperty));
			}
		}

		public int IdFB => (int) typeFB;

		/// <summary>
		/// Retypes the first port to the linked block's template variable at the stored index, e.g.
		/// index 2 where the third variable is Двоичный gives a Двоичный port; no link, no variable
		/// at that index (including -1) or no port leaves the type as is.
		/// </summary>
		protected override  void OnAfterDeserialized()
        {
            var property = (PropertyElementLoadFB)Property;
            var link = property.ReferenceToElement;
			if (link is null)
				return;
            var fb = FunctionalBlocks.GetBlock(link.TypeFB);
            var indexVariable = property.IndexVariable;
			var variable = fb.Variables.ElementAtOrDefault(indexVariable);
			if (variable is null)
				return;
			var varialeType = variable.ValueType;
			var port = Ports.Nodes.OfType<PortConnection>().FirstOrDefault();
            if (port is null)
                return;
			port.TypeLine = varialeType;
        }

		/// <summary>
		/// Director for the load element: no inputs and one unnamed, non-floating output of the
		/// given type.
		/// </summary>
		private static ProgramRelayFBD.Factories.ElementBaseDirector CreateDirector(VariableType outputPortType = VariableType.Единый)
		{
			return new ProgramRelayFBD.Factories.SimpleFunctionsDirector(
				ProgramRelayFBD.Factories.ElementBuilder.Instance,
				Array.Empty<ProgramRelayFBD.Factories.ElementBuilders.InputDescription>(),
				new Tuple<string, VariableType>(string.Empty, outputPortType),
				isFloatingOutputPort: false);
		}

        /// <summary>
        /// Property-grid model for both load and store elements; the owner being exactly
        /// ElementStoreFB selects the block's store name list, any other owner the load list.
        /// </summary>
        [Serializable]
        public class PropertyElementLoadFB : Element.PropertyElement, IDisposable
        {
            /// <summary>
            /// Variable name kept only so OnDeserialized can recover indexVariable from older
            /// streams.
            /// </summary>
            [Obsolete("Устаревшее. Для уменьшения зависимости от строк не используйте эту переменную.")]
            private string nameVariable;
            [NonSerialized]
            private bool disposed;
            /// <summary>
            /// Position of the chosen variable both in the block's name list and in its template
            /// variable array; -1 means none chosen.
            /// </summary>
            private int indexVariable;
            [Browsable(false)]
            internal int IndexVariable => indexVariable;

            [NoMacro]
            [MyCategory("String55")]
            [MyDisplayName("FunctionBlockPropertyName")]
            [MyDescription("String92")]
            [Editor(typeof(ElementBlockEditor), typeof(System.Drawing.Design.UITypeEditor))]
            public Element ReferenceToElement
            {
                get
                {
                    // The first linked element counts as the referenced block; null when the
                    // property has no owner or nothing is linked.
                    var element = Element;
                    return element?.GetLinkedElements().FirstOrDefault();
                }
                set
                {
                    // Assigning an element that is already linked changes nothing; otherwise every
                    // existing link is removed and its element deselected, so the new element
                    // replaces them.
                    if (Element.GetLinkedElements().Any(item => item == value))
                        return;
                    foreach (Element linkedElement in Element.GetLinkedElements().ToArray())
                    {
                        Element.Unlink(linkedElement, Element);
                        linkedElement.Deselect(false);
                    }
                    // Only a successful link picks a default variable through
                    // OnConnectedWithElement; a form view among the main view's parents is then
                    // told of the change.
                    if (Element.LinkElements(value, Element))
                        OnConnectedWithElement(value as ElementBlock);
                    IFormView formView = (Element.Drawing?.GetMainView())?.GetParents().OfType<IFormView>().FirstOrDefault();
                    if (formView != null)
                        OnPropertyChanged(formView);
                }
            }

            /// <summary>
            /// Returning false keeps the property grid and designer serialization from showing the
            /// value as modified or persisting it.
            /// </summary>
            private bool ShouldSerializeReferenceToElement()
            {
                return false;
            }

            [NoMacro]
            [MyCategory("String55")]
            [MyDisplayName("ParameterInFbPropertyName")]
            [MyDescription("String93")]
            [TypeConverter(typeof(ListVariableFB))]
            public string NameVariable
            {
                get
                {
                    // Reads the name at indexVariable; an empty entry moves the index to the first
                    // non-empty name, e.g. names ["", "X"] at index 0 becomes index 1 and returns
                    // X. An index with no entry ends in a caught exception and, like a missing
                    // block, gives an empty string.
                    var elementBlock = Element.GetLinkedElements().FirstOrDefault() as ElementBlock;
                    if (elementBlock != null)
                    {
                        var names = Element.GetType() == typeof(ElementStoreFB)
                            ? elementBlock.StoreVariableFbNames
                            : elementBlock.LoadVariableFbNames;
                        try
                        {
                            if (string.IsNullOrEmpty(names[indexVariable]))
                            {
                                indexVariable = names.FindIndex(item => !string.IsNullOrEmpty(item));
                            }
                            return names[indexVariable];
                        }
                        catch (ArgumentException)
                        {
                        }
                        catch (IndexOutOfRangeException)
                        {
                        }
                    }
                    return string.Empty;
                }
                set
                {
                    // Without a linked block the assignment is ignored; a name not in the list
                    // throws InvalidOperationException.
                    var elementBlock = Element.GetLinkedElements().FirstOrDefault() as ElementBlock;
                    if (elementBlock == null)
                        return;
                    var names = Element.GetType() == typeof(ElementStoreFB)
                        ? elementBlock.StoreVariableFbNames
                        : elementBlock.LoadVariableFbNames;
                    var index = names.IndexOf(value);
                    if (index < 0)
                        throw new InvalidOperationException();
                    // The type comes from the block template at the same index as the name, and
                    // every port must accept it before anything changes, so a rejected name leaves
                    // index and port types untouched.
                    VariableType variableType = FunctionalBlocks.GetBlock(elementBlock.TypeFB).Variables[index].ValueType;
                    var ports = Element.Ports.Nodes.OfType<PortConnection>().ToArray();
                    if (!ports.All(port => port.IsTypeCompatible(variableType)))
                        throw new InvalidOperationException(Properties.Resources.String198);
                    indexVariable = index;
                    foreach (PortConnection port in ports)
                        port.TypeLine = variableType;
                }
            }

            private bool ShouldSerializeNameVariable()
            {
                return false;
            }

            public PropertyElementLoadFB()
            {
            }
            internal PropertyElementLoadFB(Element element) : base(element)
			{
			}

            internal PropertyElementLoadFB(Element element, ElementLoadFbSnapshot elementSnapshot)
                : base(element, elementSnapshot.ElementSnapshot)
            {
                indexVariable = elementSnapshot.FbVariableIndex;
            }

            [OnDeserializing]
            private void OnDeserializing(StreamingContext sc)
            {
                // Starts at -1 so that, unless the stream sets a non-negative index,
                // OnDeserialized falls back to the stored name.
                indexVariable = -1;
            }
            protected override void OnDeserialized(StreamingContext sc)
            {
                base.OnDeserialized(sc);
                if (indexVariable >= 0) // Разбирать имя порта нет смысла, если получилось установить индекс переменной.
                    return;
		      // Without a linked element a warning is collected and the index stays -1; otherwise
		      // the old name is mapped through the converter for the linked element's runtime
		      // type.
		      Element linkElement = Element.GetLinkedElements().FirstOrDefault();
			if (linkElement == null)
			{
				WarningCollector.Add(Properties.Resources.String511);
					return;
			}
				indexVariable = CorrectIndexVariableForOldProject(linkElement.GetType(), nameVariable);

            }

            /// <summary>
            /// An empty name gives -1; a type without a registered converter throws
            /// SerializationException; otherwise the name is looked up in the converter's table for
            /// the current thread culture, -1 when absent.
            /// </summary>
            private static int CorrectIndexVariableForOldProject(System.Type elementType, string nameVariable)
            {
                if (string.IsNullOrEmpty(nameVariable))
					return -1;

                if (!ConvertersByWriteToFb.BaseCreatorConverter.Converters.TryGetValue(elementType, out var converter))
                    throw new SerializationException(string.Format(Properties.Resources.WriteToFbConverterNotFound, elementType));

                return converter.GetListNameVariable(System.Threading.Thread.CurrentThread.CurrentCulture).TryGetValue(nameVariable, out var index)
                    ? index
                    : -1;
            }

            private void nameElement_ValueChanged(object source, EventArgs args)
			{
			}

            /// <summary>
            /// Highlights the newly linked block and picks, by position, the first variable with a
            /// non-empty name whose template type equals the first port's line type,
            /// Конфигурационный counting as Единый; e.g. names ["", "A", "B"] typed Двоичный,
            /// Двоичный, Единый and a Единый port select index 2.
            /// </summary>
            private void OnConnectedWithElement(ElementBlock element)
			{
				if (element == null)
					return;
				element.SelectAsConnectedElement(true);
				var port = (PortConnection)Element.Ports.GetChildAt(0);
				FunctionalBlockTemplate fb = FunctionalBlocks.GetBlock(element.TypeFB);
				int i = 0;
                var varNames = (Element.GetType() == typeof(ElementStoreFB) ? element.StoreVariableFbNames : element.LoadVariableFbNames)
                    .ToDictionary(key => i++).Where(item => !string.IsNullOrEmpty(item.Value));
				VariableTemplate[] variables = fb.Variables;
                var indexVariable = varNames.FirstOrDefault(item => {
                    var typeVariable = variables[item.Key].ValueType;
                    if (typeVariable == VariableType.Конфигурационный)
                        typeVariable = VariableType.Единый;
                    return typeVariable == port.TypeLine;
                });
                // No match gives the default pair, which cannot be a real entry since those have
                // non-empty names, and ~0 stores -1.
                this.indexVariable = indexVariable.Equals(default(KeyValuePair<int, string>)) ? ~0 : indexVariable.Key;
			}

            public override object Clone()
            {
                PropertyElementLoadFB clone = (PropertyElementLoadFB)base.Clone();
                clone.indexVariable = indexVariable;
                return clone;
            }
            private void Dispose(bool disposing)
            {
                // The disposed flag makes repeated calls detach events only once.
                if (disposed)
                    return;

                if (disposing)
                    DetachFromEvents();
                disposed = true;
            }

            public new void Dispose()
            {
                Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }
    }
    /// <summary>
    /// Store counterpart with one input port and no output, always compiled as FB.Сохранить.
    /// </summary>
    [Serializable]
    public sealed class ElementStoreFB: ElementLoadFB
	{
        public ElementStoreFB()
		{
		}

		private ElementStoreFB(string title) 
            : base(title, CreateDirector(inputPortType: VariableType.Единый), FB.Сохранить)
		{
			descriptor = Properties.Resources.String97;
			// Here the property exists before Create calls Initialize.
			property = new PropertyElementLoadFB(this);
		}

        /// <summary>
        /// The input type comes from the snapshot's single Input port; Single throws if there is
        /// not exactly one.
        /// </summary>
        private ElementStoreFB(ElementLoadFbSnapshot snapshot) 
            : base(snapshot, CreateDirector(
                    snapshot.ElementSnapshot.Ports
                        .Single(item => item.TypePort == PortType.Input)
                        .TypeLine))
        {
        }

        internal static ElementStoreFB Create(string title)
        {
            ElementStoreFB element = new ElementStoreFB(title);
            element.Initialize();
            return element;
        }

        internal static ElementStoreFB FromSnapshot(ElementLoadFbSnapshot snapshot)
        {
            ElementStoreFB element = new ElementStoreFB(snapshot);
            element.InitializeBySnapshot(snapshot.ElementSnapshot);
            return element;
        }

        /// <summary>
        /// Runs after the base class's handler and replaces the output-port director it set with
        /// the input-port layout.
        /// </summary>
        [OnDeserialized]
		private void OnDeserialized(StreamingContext sc)
        {
            _buildDirector = CreateDirector(inputPortType: VariableType.Единый);
        }

		/// <summary>
		/// A store element contributes nothing to analysis, so its block is not pulled in through
		/// it.
		/// </summary>
		protected override  IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
		{
			yield break;
		}

	    /// <summary>
	    /// One unnamed input of the given type and no output port.
	    /// </summary>
	    private static ProgramRelayFBD.Factories.ElementBaseDirector CreateDirector(VariableType inputPortType = VariableType.Единый)
		{
			return new ProgramRelayFBD.Factories.SimpleFunctionsDirector(ProgramRelayFBD.Factories.ElementBuilder.Instance,
				new[] { new ProgramRelayFBD.Factories.ElementBuilders.InputDescription(string.Empty, inputPortType, true, null, false) }, null, false);
		}
	}
}
