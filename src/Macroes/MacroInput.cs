/*
 * Implements the input pin of a macro. It either feeds its own simulation variable into the
 * program, or, once attached to a parent diagram, stands for one input port of the macro block in
 * that diagram. The document layer field is the switch. When it is null, BuildToProgram pushes the
 * variable, analysis yields no ports and simulation output falls back to the base element. When it
 * is set, compilation, simulation and online debugging resolve the parent element by its stored
 * identifier and use its matching input port or value shape. Create and FromSnapshot attach the
 * nested property object before building the variable info, and CreateSnapshot and FromSnapshot
 * round-trip the full input name through MacroInputSnapshot.
 */
using Owen.ControlLibrary;
using Owen.Compiling.OnlineDebugging;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

using Nevron.Filters;
using Nevron.Dom;
using Nevron.Diagram.WinForm;
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using Nevron.GraphicsCore;

using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

namespace ProgramRelayFBD.Macroes
{
    [Serializable]
    public class MacroInput : ElementInput, IMacroIO, IReorderablePlug
    {
        #region Nested Types

        /// <summary>
        /// Property-grid object for a macro input; its name and type setters write through to the
        /// owning MacroInput, its title, port and simulation variable.
        /// </summary>
        [Serializable]
        [NoMacro]
        public class PropertyMacroInput : Element.PropertyElement
        {

            #region Private Fields

            /// <summary>
            /// Keeps the full name; the element title shows a shortened form of it produced by
            /// UpdateTitle.
            /// </summary>
            private string nameInput;

            #endregion Private Fields


            #region Public Properties And Fields
            [MyCategory("String51")]
            [MyDisplayName("String164")]
            public string NameInput
            {
                get
                {
                    return this.nameInput;
                }
                set
                {
                    // The full name is stored first and the title is then refreshed from it, so a
                    // name longer than 14 characters stays whole here even though the visible
                    // title is cut.
                    this.nameInput = value;

                    ((MacroInput) this.element).UpdateTitle(this.nameInput);
                }
            }

            /// <summary>
            /// Component-model convention: returning false reports that the value never needs
            /// serializing, so property grids do not show it as changed.
            /// </summary>
            private bool ShouldSerializeNameInput()
            {
                return false;
            }

            [MyCategory("String51")]
            [MyDisplayName("String165")]
            [MyDescription("String166")]
            [System.ComponentModel.TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
            public VariableType TypeInput
            {
                get
                {
                    // The data type is not stored in this object but read from the first port of
                    // the element; with no ports the enum default is returned.
                    var parentElement = (ProgramRelayFBD.Macroes.MacroInput)this.ParentElement;
                    if (parentElement.Ports != null &&
                        parentElement.Ports.ChildrenCount(null) > 0)
                    {
                        return ((PortConnection) parentElement.Ports.GetChildAt(0)).TypeLine;
                    }
                    
                    return default;
                }
                set
                {
                    var parentElement = (ProgramRelayFBD.Macroes.MacroInput)this.ParentElement;
                    // With no ports the assignment is ignored without any message.
                    if (parentElement.Ports != null &&
                       parentElement.Ports.ChildrenCount(null) > 0)
                    {
                        var port = (PortConnection)parentElement.Ports.GetChildAt(0);
                        // A port that already has plugs attached counts as connected, so the
                        // change is refused with a message box and nothing is modified.
                        if (port.Plugs != null && port.Plugs.Count > 0)
                        {
                            MessageBoxEx.Show(Properties.Resources.String198, Brand.Current.AppTitle,
                                MessageBoxButtons.OK, OwenSystemImages.Exclamation);
                            return;
                        }

                        // Raised with the old type before anything changes, so listeners still see
                        // the previous value.
                        this.OnPropertyVariableTypeChanging("TypeInput", this.TypeInput);
                        
                        port.TypeLine = value;

                        ((MacroInput) this.element)._simulateVariable.TypeVariable = value;
                    }
                }
            }

            private bool ShouldSerializeTypeInput()
            {
                return false;
            }
            #endregion Public Properties And Fields


            #region Constructors
            public PropertyMacroInput()
            {
            }

            /// <summary>
            /// Takes the initial name from the element's Title at construction time.
            /// </summary>
            public PropertyMacroInput(Element element) : base(element, (string)null)
            {
                this.nameInput = element.Title;
            }

            /// <summary>
            /// Restores the full name from the snapshot rather than from the possibly shortened
            /// title.
            /// </summary>
            internal PropertyMacroInput(Element element, MacroInputSnapshot elementSnapshot)
                : base(element, elementSnapshot.ElementInputSnapshot.ElementSnapshot)
            {
                this.nameInput = elementSnapshot.InputName;
            }
            #endregion Constructors


            #region Public Methods
            /// <summary>
            /// After the base handling, marks the macro document modified when the parent's drawing
            /// is a Macro; other drawings are left untouched.
            /// </summary>
            public override void OnPropertyChanged(IFormView mainForm)
            {
                base.OnPropertyChanged(mainForm);
                (this.ParentElement.Drawing as Macro)?.SetModifiedDocument();
            }
            #endregion Public Methods
        }
        #endregion Nested Types



        #region Non-Serialized Fields
        /// <summary>
        /// Null means the input is not attached to a parent diagram; this switches analysis, code
        /// building, simulation and debugging between standalone and parent-linked behaviour.
        /// </summary>
        [NonSerialized]
        private INElementContainer _documentLayer;
        /// <summary>
        /// Identifier used to find the macro's element in the document layer; neither this nor the
        /// layer is serialized, so both must be set again through their properties after loading.
        /// </summary>
        [NonSerialized]
        private Guid _guidParentElement = Guid.Empty;
        /// <summary>
        /// Rebuilt in Create, FromSnapshot and OnDeserialized from the property's data type.
        /// </summary>
        [NonSerialized]
        private BaseVariableInfo _simulateVariable;
        #endregion Non-Serialized Fields
        
        #region Public Properties And Fields

        /// <summary>
        /// Контейнер родительской диаграммы макроса
        /// </summary>
        public INElementContainer DocumentLayer
        {
            get => this._documentLayer;
            set => this._documentLayer = value;
        }

        /// <summary>
        /// Идентификатор родительского элемента
        /// </summary>
        public Guid UniqueIdParentElement
        {
            get => this._guidParentElement;
            set => this._guidParentElement = value;
        }
        #endregion Public Properties And Fields

        #region Constructors
        /// <summary>
        /// Базовый конструктор
        /// </summary>
        public MacroInput()
        {
        }

        /// <summary>
        /// Конструктор вывода
        /// </summary>
        /// <param name="title">Название вывода</param>
        /// <param name="indexInput">Индекс вывода</param>
        /// <param name="pointTopLeft">Координаты левого верхнего угла</param>
        protected MacroInput(string title, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
            : base(indexInput, pointTopLeft, buildDirector)
        {
            // Assigned after the base constructor, so the title is in place when Create builds the
            // property object and the variable info from it.
            this.title = title;
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="snapshot">Снимок элемента</param>
        private MacroInput(MacroInputSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementInputSnapshot, buildDirector)
        {
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Swaps the build director and reapplies the shortened title from the property's full
        /// name.
        /// </summary>
        public void UpdateBuilder(ElementBaseDirector director)
        {
            this._buildDirector = director;
            this.UpdateTitle(((PropertyMacroInput)this.property).NameInput);
        }

        /// <summary>
        /// Создание нового вывода
        /// </summary>
        /// <param name="title">Название выхода</param>
        /// <param name="indexInput">Индекс выхода</param>
        /// <param name="pointTopLeft">Координаты левого верхнего угла</param>
        public static MacroInput Create(string title, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
        {
            // The name is the resource prefix followed by the index, so index 3 gives the prefix
            // plus "3".
            var newInput = new MacroInput(title, indexInput, pointTopLeft, buildDirector)
            {
                Name = Resources.InputName + indexInput
            };

            var property = new PropertyMacroInput(newInput);

            newInput.property = property;
            // The property must exist first because the type is read through it; if no port exists
            // yet, this is the enum default.
            newInput._simulateVariable = newInput.CreateVariableInfo(property.TypeInput);

            // Initialize runs after the property and variable are in place; the variable then takes
            // the type of the built port.
            newInput.Initialize();
            newInput._simulateVariable.TypeVariable = property.TypeInput;
            
            return newInput;
        }
        /// <summary>
        /// Создание из снимка
        /// </summary>
        /// <param name="snapshot">Снимок состояния</param>
        internal static MacroInput FromSnapshot(MacroInputSnapshot snapshot)
        {
            // The type comes from the snapshot's output port; Single throws if the snapshot has
            // none or more than one.
            var variableType = snapshot.ElementInputSnapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine;
            var input = new MacroInput(snapshot, new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName,
                snapshot.ElementInputSnapshot.ElementSnapshot.FontSize, null, variableType, 30f))
            {
                Name = Resources.InputName + snapshot.ElementInputSnapshot.Index
            };
            // Built from the snapshot so the full name survives; the variable is created before
            // InitializeBySnapshot runs.
            var property = new PropertyMacroInput(input, snapshot);

            input.property = property;
            input._simulateVariable = input.CreateVariableInfo(variableType);

            input.InitializeBySnapshot(snapshot.ElementInputSnapshot.ElementSnapshot);
            return input;
        }

        /// <summary>
        /// Создание снимка вывода
        /// </summary>
        public MacroInputSnapshot CreateSnapshot()
        {
            // Saves NameInput, not Title, so a name shortened by UpdateTitle is stored in full.
            var property = (PropertyMacroInput)this.property;
            return new MacroInputSnapshot(
                base.CreateSnapshot(),
                property.NameInput);
        }
       
        /// <summary>
        /// Names over 14 characters become their first 11 plus an ellipsis, so "TemperatureInput"
        /// (16) shows as "Temperature…", while a 14-character name is kept as is.
        /// </summary>
        private void UpdateTitle(string nameInput)
        {
            this.Title = nameInput.Length > 14 ? nameInput.Substring(0, 11) + "…": nameInput;
        }

        /// <summary>
        /// Iterator, so nothing runs until enumerated. If the parent id does not resolve, it throws
        /// a compiler error carrying the last element returned by GetParentElementsToRoot.
        /// </summary>
        internal override IEnumerable<PortConnection> GetAnalyzingInputPorts(DataCompiler dataCompiler)
        {
            if (this._documentLayer == null)
            {
                yield break;
            }

            Element parentElement = this._documentLayer.GetChildFromUniqueId(this._guidParentElement) as Element 
                ?? throw new CompilerException(Resources.ParentElementNotDefined,
                new [] { GetParentElementsToRoot().LastOrDefault() });

            yield return GetReferencePort(parentElement);
        }

        /// <summary>
        /// Возвращает контекстное меню для элемента. Для добавляения новых элементов в контекстное меню
        /// необходимо перекрыть данный метод
        /// </summary>
        /// <param name="view">Представление</param>
        /// <param name="contextMenuCommandFactory">Фабрика для создания стандартных пунктов контекстного меню</param>
        /// <returns>Команды контекстного меню</returns>
        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view,
            IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Union appends the macro-specific commands and drops any that equal a command already
            // supplied by the base.
            return base.GetContextMenuCommands(view, contextMenuCommandFactory)
                .Union(MacroContextCommandFactory.GetElementContextCommands(this));
        }

        /// <summary>
        /// Maps this input to a parent port by position. For example, inputs with indexInput 0, 2
        /// and 5 put the one with 2 at position 1, which selects the second input port of the owner
        /// when ordered by Id.
        /// </summary>
        private PortConnection GetReferencePort(Element ownerElement)
        {
            int pointerLinkedPort = this.Drawing.ActiveLayer.Nodes.OfType<MacroInput>().OrderBy(key => key.indexInput)
                .ToList().IndexOf(this);                       
               
            var linkedPorts = ownerElement.Ports.Nodes.OfType<PortConnection>()
                .Where(item => item.TypePort == PortType.Input).OrderBy(key => key.Id).ToList();

            if (pointerLinkedPort >= 0 && pointerLinkedPort < linkedPorts.Count)
            {
                return linkedPorts[pointerLinkedPort];
            }

            // Before throwing, climbs to the topmost parent so the error refers to that element.
            while (ownerElement.Parent != null)
            {
                ownerElement = ownerElement.Parent;                
            }

            throw new CompilerException(Resources.MacroPortNotFound, new []{ ownerElement });
        }

        /// <summary>
        /// After the base recreates runtime objects, forces the Copy ability on while keeping the
        /// other mask bits.
        /// </summary>
        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();

            if (!this.Protection.Copy)
            {
                this.Protection = new NAbilities(this.Protection.Mask | AbilitiesMask.Copy);
            }
        }

        /// <summary>
        /// Attached inputs copy the value on top of the program stack into the parent's value shape
        /// and make it visible; nothing happens if no shape matches.
        /// </summary>
        public override void SimulationOutput(ProgramCode program, Owen.Compiling.ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            if (this._documentLayer == null)
            {
                base.SimulationOutput(program, compiler, context);
                return;
            }

            ShapeValue shape = this.GetAssociatedParentValueShape();
            if (shape == null)
            {
                return;
            }

            StackCell stackCell = (StackCell)program.Stack.Peek();

            // Read from the stack cell on the calling thread; only the shape update is posted to
            // the synchronization context.
            byte[] value = stackCell.Value;
            context.Post(() => {
                shape.SetNewValue(value);
                shape.Visible = true;
            });
        }

        /// <summary>
        /// Iterator, so the InvalidOperationException for an unattached input and the
        /// NotSupportedException for more than one output surface only when enumeration starts.
        /// </summary>
        public override IEnumerable<Owen.Compiling.OnlineDebugging.IUserProgramCommand> CreateOutputDebugCommands(
            Owen.ProgrammableRelay.ProgramSnapshot programSnapshot, Owen.Compiling.OnlineDebugging.IVisibleElementSpecification specification,
            DebugValueRepository debugValueRepository, Owen.Compiling.ISynchronizationContext syncContext)
        {
            if (this._documentLayer == null)
            {
                throw new InvalidOperationException();
            }

            if (this.GetOutputCount() > 1)
            {
                throw new NotSupportedException();
            }

            ShapeValue shape = GetAssociatedParentValueShape();
            if (shape == null)
            {
                yield break;
            }

            // The next instruction number of the first stack cell in the snapshot is the offset
            // used by both the reading and the writing commands.
            long offset = programSnapshot.StackCells.ElementAt(0).NextInstructionNumber;

            List<Owen.Compiling.OnlineDebugging.IUserProgramCommand> writingCommands = this.CreateWritingCommands(shape, offset, debugValueRepository).ToList();
            // When a ProgramStackFixWritingCommand is among the writing commands, visibility is
            // left alone and no reading command is added; otherwise a visible shape gets a reading
            // command ahead of the writing ones.
            if (!writingCommands.OfType<ProgramStackFixWritingCommand>().Any())
            {
                bool isVisible = specification.IsSatisfied(shape);

                // Visibility is posted to the UI context whether or not the shape turns out
                // visible.
                syncContext.Post(() => Element.SetValueShapeVisible(shape, isVisible));
                if (isVisible)
                {
                    yield return this.CreateStackReadingDebuggingCommand(shape, offset);
                }
            }

            foreach (var item in writingCommands)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Attached inputs emit no code here; their value is reached through the parent port
        /// returned by GetAnalyzingInputPorts. Standalone inputs push their resolved variable,
        /// labelled through a callback that reads the title.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            if (this._documentLayer != null)
            {
                return;
            }

            BaseVariable variableToStack = this._simulateVariable.GetRealVariable(program);
            program.Stack.PushVariable(variableToStack, (() => this.title));
        }

        public override string ToString()
        {
            return this.Name;
        }

        protected internal override Owen.ProgrammableRelay.IVariableDescriptor GetVariableDescriptor()
        {
            return this._simulateVariable;
        }

        /// <summary>
        /// The variable is not serialized, so it is rebuilt from the type of the element's first
        /// port, read through the property.
        /// </summary>
        protected override void OnDeserialized()
        {
            this._simulateVariable = CreateVariableInfo(((PropertyMacroInput)this.property).TypeInput);
        }

        /// <summary>
        /// The variable receives the value of the title field at this moment.
        /// </summary>
        private BaseVariableInfo CreateVariableInfo(VariableType variableType)
        {
            return new MacroVariableInfo()
            {
                NameVariable = title,
                TypeVariable = variableType
            };
        }

        /// <summary>
        /// Callers check the document layer first. This returns null when the parent element is
        /// missing or has no shape whose ElementId equals this UniqueId.
        /// </summary>
        private ShapeValue GetAssociatedParentValueShape()
        {
            var parentElement = this._documentLayer.GetChildFromUniqueId(this._guidParentElement) as Element;
            if (parentElement == null)
            {
                return null;
            }

            return parentElement.InputsValueShapes.FirstOrDefault(item => object.Equals(item.ElementId, this.UniqueId));
        }

        #endregion Public Methods

        #region Implementation of IReorderablePlug

        /// <summary>
        /// Устанавливат индекс порта
        /// </summary>
        /// <param name="index">Индекс нового порта</param>
        public void SetIndexByPosition(int index)
        {
            // indexInput is the ordering key in GetReferencePort, so changing it can change which
            // parent port this input maps to.
            indexInput = index;
        }

        #endregion

        /// <summary>
        /// Each recorded plug is connected to this element's point port, whose type is then copied
        /// from the port the plug came with. Single throws unless exactly one point port exists.
        /// </summary>
        protected override void RestoreConnections(
            List<(int, NPlug, PortConnection)> connectors)
        {
            foreach (var (plugIndex, plug, connectedPort) in connectors)
            {
                var connectionPoint = plug;
                var port = connectedPort;

                var linkedPort = this.Ports
                    .Children(new NInstanceOfTypeFilter(typeof(NPointPort)))
                    .Cast<PortConnection>().Single();

                connectionPoint.Connect(linkedPort);
                linkedPort.TypeLine = port.TypeLine;
            }
        }
    }
}
