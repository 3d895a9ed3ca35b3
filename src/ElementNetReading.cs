/*
 * Models a diagram element that reads a network variable: it keeps only the variable's id and
 * looks up the descriptor in the owning drawing document on every access. The nested
 * PropertyElementNet holds that id together with the default value, store mode and tolerance, and
 * also serves elements whose TypeFB is ScatteredWriting. When the variable changes, it routes the
 * change through the load or store service and records an undo step. The element class keeps its
 * links to the writer in step on insert, paste, removal and deserialization, emits a constant
 * followed by the TypeFB block when compiled, and shows the stack top during simulation. Instances
 * must come from CreateNetReading or FromSnapshot, which attach the property object and the text
 * auto-size behavior after construction.
 */
using Nevron.Dom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.General;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;
using Owen.Compiling;
using Owen.Compiling.Export;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using Simulator;
using Owen.ExternalInterfaces.History;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Interfaces;
using StackCell = Owen.ProgrammableRelay.StackCell;

using VariableType = Owen.ProgrammableRelay.VariableType;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using System.ComponentModel.DataAnnotations;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Представляет элемент, который считывает переменную
    /// </summary>
    [Serializable]
    public class ElementNetReading : Element,
        ISimulationIO, IExclusiveElement, IVariableDescriptorContainer, IVariableStorage
    {
        /// <summary>
        /// Width in drawing units, used both for the element size (10 x 5) and for the auto-size
        /// box of the title text.
        /// </summary>
        internal const float DefaultElementWidth = 10;

        /// <summary>
        /// Stays null until CreateNetReading or FromSnapshot sets it, which is why OnTitleChanged
        /// calls it with a null-conditional.
        /// </summary>
        protected TextPrimitiveAutoSizeBehavior _textAutoSizeBehavior;

        /// <summary>
        /// Binary deserialization does not run field initializers, so data saved without this field
        /// leaves it at 0 and OnAfterDeserialized treats that as an older element. New instances
        /// get 2.
        /// </summary>
        [OptionalField]
        private uint _version = 2;

        /// <summary>
        /// конструктор для сериализации
        /// </summary>
        public ElementNetReading()
        { }

        /// <summary>
        /// Places the element at the origin with FB.None. CreateNetReading later switches TypeFB to
        /// FBInput.
        /// </summary>
        protected ElementNetReading(string title, ElementBaseDirector buildDirector)
            : base(title, buildDirector, new NPointF(0, 0), false, FB.None)
        {
            // Fixed initial size of 10 x 5. The 5 becomes the height passed to
            // TextPrimitiveAutoSizeBehavior.
            sizeElement = new NSizeF(DefaultElementWidth, 5);
        }

        /// <summary>
        /// Snapshot constructor. It resets the size the same way, so elements restored from
        /// snapshots start at 10 x 5.
        /// </summary>
        protected ElementNetReading(ElementSnapshot snapshot, ElementBaseDirector buildDirector) 
            : base(snapshot, buildDirector)
        {
            sizeElement = new NSizeF(DefaultElementWidth, 5);
        }

        /// <summary>
        /// Runs once the binary data is restored. It re-attaches this reader to its variable
        /// descriptor, which holds no serialized back-reference of its own.
        /// </summary>
        protected override void OnAfterDeserialized()
        {
            base.OnAfterDeserialized();
            // A version of 0 means the stream had no _version field, so a domain event reports the
            // old element before the reference is restored.
            if (_version == 0)
                DomainEvents.Raise(new OldElementNetReadingDiscoveredEvent(0, this));
            // Registers this element with its descriptor again, unless a reference to it is
            // already there.
            RestoreVariableReference();
        }

        /// <summary>
        /// Factory for a new reading element. The order matters: the size must be set before the
        /// auto-size behavior reads its height, and the property object must exist before anything
        /// asks for the variable.
        /// </summary>
        internal static ElementNetReading CreateNetReading(string title, ElementBaseDirector buildDirector)
        {
            ElementNetReading networkVariable = new ElementNetReading(title, buildDirector);
            networkVariable._textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(
                new NSizeF(DefaultElementWidth, networkVariable.sizeElement.Height), HorizontalAlignment.Right);
            networkVariable.property = new PropertyElementNet(networkVariable);
            // Sets the element's descriptor text from a resource string. It is the text that
            // compatibility errors later format through Descriptor.
            networkVariable.descriptor = Resources.String227;
            // Sets the function-block type to FBInput. BuildToProgram uses this value both as the
            // constant's first argument and as the key into Methods.Blocks.
            networkVariable.TypeFB = FB.FBInput;

            return networkVariable;
        }

        /// <summary>
        /// Rebuilds an element from a snapshot using a NetVariableLoadDirector. Base state comes
        /// first, then the text behavior, then the property built from the snapshot's variable id
        /// and default value.
        /// </summary>
        internal static ElementNetReading FromSnapshot(ElementNetReadingSnapshot snapshot)
        {
            ElementNetReading instance =
                new ElementNetReading(snapshot.ElementSnapshot,
                    new NetVariableLoadDirector(ElementBuilder.Instance));

            // Applies the stored base element state. This must run before the text behavior is
            // created, because that reads sizeElement.Height.
            instance.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            instance._textAutoSizeBehavior =
                new TextPrimitiveAutoSizeBehavior(new NSizeF(DefaultElementWidth, instance.sizeElement.Height),
                    HorizontalAlignment.Right);

            instance.property = PropertyElementNet.FromReadingElement(instance, snapshot);
            return instance;
        }

        /// <summary>
        /// Captures the variable id, the ids of every linked element and the current default value.
        /// FromSnapshot reads them back.
        /// </summary>
        public ElementNetReadingSnapshot CreateSnapshot()
        {
            PropertyElementNet property = (PropertyElementNet)this.property;
            return new ElementNetReadingSnapshot(
                CreateElementSnapshot(),
                property.VariableUniqueId,
                GetLinkedElements().Select(item => item.UniqueId),
                property.DefaultValue.Value
            );
        }

        /// <summary>
        /// Строка имени стиля изображения элемента
        /// </summary>
        /// <returns></returns>
        internal override string GetStyleName()
        {
            return "WHITE";
        }

        /// <summary>
        /// создает копию элемента
        /// </summary>
        /// <returns>копия элемента</returns>
        public override object Clone()
        {
            //обрабатываем свойства
            ElementNetReading clone = (ElementNetReading)base.Clone();
            // A copy starts with an empty title, and OnTitleChanged pushes that empty text into
            // the text primitive at once.
            clone.title = string.Empty;
            clone.OnTitleChanged();
            return clone;
        }

        /// <summary>
        /// Compiles the element. It resolves the variable for this program, builds a constant from
        /// TypeFB and the variable id, and then invokes the block method registered for TypeFB with
        /// the variable.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            IRealVariable variable = GetVariable(program);
            if (variable == null)
            {
                // When no variable resolves, compilation stops with a CompilerException that names
                // this element.
                throw new CompilerException(Resources.VariableNotFound, new[] { this });
            }

            // The constant is built into the program before the block method is invoked.
            ConstantElement<int>.Create(TypeFB, variable.Id).Build(program, compiler, context);
            Methods.Blocks[TypeFB].Invoke(program, new object[] { variable });
        }

        public override async Task OnInsertedElement(IInitializeElementService initializeElementService)
        {
            // Removes any stroke style the element had before it is placed in the document.
            if (Style != null && Style.StrokeStyle != null)
                Style.StrokeStyle = null;

            // Base insertion finishes first, with exceptions gathered, so the variable is linked
            // only after the element is in the document.
            await base.OnInsertedElement(initializeElementService)
                .WithAggregatedExceptions();
            OnVariableInsertedToDocument();
        }

        /// <summary>
        /// Binds the inserted element to its variable through ElementLoadService. If the service
        /// rejects the pairing, the element is left with no variable.
        /// </summary>
        protected virtual void OnVariableInsertedToDocument()
        {
            PropertyElementNet pr = (PropertyElementNet)property;
            BaseVariableInfo variableDescriptor = pr.VariableDescriptor;
            if (variableDescriptor == null)
                return;

            ElementLoadService loadService = ElementLoadService.Instance;
            try
            {
                // The service throws InvalidOperationException when this element may not take the
                // descriptor. That path is handled below.
                loadService.CanChangeVariableDescriptor(this, variableDescriptor);
            }
            catch (InvalidOperationException)
            {
                // SetVariableId clears the id without going through the setter, so no history
                // entry or relinking happens. After this the getter returns EmptyVariableInfo.
                pr.SetVariableId(Guid.Empty);
                return;
            }
            // Links the descriptor to this element under the VariableDescriptor property name, the
            // same name used in RestoreVariableReference.
            loadService.LinkVariableDescriptorWithElement(variableDescriptor, this,
                Owen.General.ExtensionMethods.GetPropertyName(() => ((PropertyElementNet)property).VariableDescriptor));
        }

        internal override void OnPastedToDocument()
        {
            OnVariablePastedToDocument();
        }

        /// <summary>
        /// A pasted element may still carry links copied from its source. These are dropped and it
        /// is relinked only to the writing element of its variable.
        /// </summary>
        protected virtual void OnVariablePastedToDocument()
        {
            BaseVariableInfo variableDescriptor = ((PropertyElementNet)Property).VariableDescriptor;
            if (variableDescriptor == null)
                return;

            UnlinkFromAllElements();
            LinkWithElement(variableDescriptor.WritingElement);
        }

        protected virtual void LinkToVariableDescriptor(BaseVariableInfo variableDescriptor)
        {
            // Adds this element as a reader of the descriptor under the VariableDescriptor
            // property name.
            variableDescriptor.AddReadingElement(this, nameof(PropertyElementNet.VariableDescriptor));
        }

        /// <summary>
        /// Removes this element from its variable. Elements whose TypeFB is ScatteredWriting leave
        /// as the writer, all others as a reader.
        /// </summary>
        internal override void OnRemovingElement()
        {
            var prop = (PropertyElementNet)Property;
            BaseVariableInfo variable = prop.VariableDescriptor;
            if (TypeFB == FB.ScatteredWriting)
                variable.RemoveWritingVariable(this);
            else
                variable.RemoveReadingElement(this);
        }

        /// <summary>
        /// Выполняем обработку когда изменился шрифт
        /// </summary>
        public override void OnFontChanged()
        {
            // A font change can change the text size, so the title is re-applied to trigger the
            // auto-size refresh.
            OnTitleChanged();
        }

        /// <summary>
        /// Выполняем обработку, когда изменилось название элемента
        /// </summary>
        protected override void OnTitleChanged()
        {
            //заменяем текст элемента
            NTextPrimitive textPrimitive = Primitives.Nodes.OfType<NTextPrimitive>().Single();
            textPrimitive.Text = title;

            // Resizes the primitive to fit the new text inside the width-10 box. Elements without
            // the behavior skip this.
            _textAutoSizeBehavior?.RefreshTextPrimitive(textPrimitive);
        }


        /// <summary>
        /// Вызывается после десериализации
        /// </summary>
        protected internal virtual void RestoreVariableReference()
        {
            // Restores the reader registration after deserialization.
            PropertyElementNet pr = (PropertyElementNet)property;
            BaseVariableInfo variableDescriptor = pr.VariableDescriptor;
            // The check for an existing reference to this element keeps repeated calls from adding
            // a duplicate.
            if (variableDescriptor.FindReferenceByTarget(this) != null)
                return;

            variableDescriptor.AddReadingElement(this, BaseViewModel.GetPropertyName(() => pr.VariableDescriptor));
        }

        /// <summary>
        /// Получить начальный регистр текущей переменной
        /// </summary>
        /// <returns>Начальны регистр переменной</returns>
        protected virtual int GetStartingRegister()
        {
            // Reads the starting register from the first Modbus value of the device's Net storage.
            // int.Parse throws if AddressRegister is not integer text.
            return
                int.Parse(((DrawingDocument)Drawing).DeviceDescription.Architecture.StorageDescriptions.Find(
                    item => item.StorageType == StorageType.Net).modbusValues[0].AddressRegister);
        }

        /// <summary>
        /// функция, вызываемая при симуляции, выделяет данные на верхушке стека и показывает их на экране
        /// </summary>
        /// <param name="program">скомпилированная программа</param>
        public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // With no output value shapes there is nothing to display.
            if (OutputValueShapes.Count <= 0)
                return;

            ShapeValue shape = OutputValueShapes.First();
            // Reads the value at the top of the program stack.
            StackCell stackCell = program.Stack.Peek() as StackCell;

            // The bytes are captured here, and the closure posted to the synchronization context
            // applies them to the shape later.
            byte[] value = stackCell.Value;

            context.Post(() =>
                    {
                        shape.SetNewValue(value);
                        shape.Visible = true;
                    });
        }

        /// <summary>
        /// Возвращает массив команд контекстного меню по текущему элементу
        /// <param name="view">текущий вид</param>
        /// <param name="contextMenuCommandFactory">Фабрика построения контекстного меню</param>
        /// </summary>
        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // The edit command does the same thing as double-clicking the element.
            NCommand edit = new NCommand(new NCommandProperties { Text = Resources.String641, BeginGroup = true });
            edit.Click += (sender, args) => MouseActionService.HandleDoubleClick(this, view);
            yield return edit;

            // Expects exactly one descriptor, which GetVariableDescriptors guarantees, and
            // collects every reference to it.
            var references = GetVariableDescriptors().Single().GetReferences();
            // ToArray lets the count be checked and the commands be added without building them
            // twice.
            NCommand[] scrollToElementCommands = CreateScrollToElementCommands(references, view).ToArray();
            // The references submenu appears only if at least one other element in a document
            // refers to the variable.
            if (scrollToElementCommands.Length > 0)
            {
                var references_commands = new NCommand(new NCommandProperties { BeginGroup = true, Text = Resources.ShowReferences });
                references_commands.Commands.AddRange(scrollToElementCommands);
                yield return references_commands;
            }

            // Commands from the base class come after this element's own group.
            foreach (NCommand command in base.GetContextMenuCommands(view, contextMenuCommandFactory))
            {
                yield return command;
            }
        }

        /// <summary>
        /// Builds one command per document reference to the variable, skipping this element. Each
        /// command is labeled with the reference's path.
        /// </summary>
        private IEnumerable<NCommand> CreateScrollToElementCommands(
            IEnumerable<BaseReferenceToVariableDescriptor> references, NDrawingView drawingView)
        {
            return references
                .OfType<VariableReferenceFromDocument>()
                .Where(r => r.Element != this)
                .Select(r =>
                {
                    var cmd = new NCommand(new NCommandProperties { Text = r.GetPath() });
                    // Clicking scrolls the view to the referring element by its unique id and
                    // selects it.
                    cmd.Click += (s, a) => drawingView.ScrollClientAndSelectNode(r.Element.UniqueId);
                    return cmd;
                });
        }

        #region ISimulationIO Members

        public void InitializeIO(BaseCompiler compiler)
        {

        }

        /// <summary>
        /// Leaving simulation resets the element to its default state. Initialize and reset have
        /// nothing to do.
        /// </summary>
        public void DeinitializeIO()
        {
            SetDefaultState();
        }

        public void ResetIO(BaseCompiler compiler)
        {

        }
        #endregion

        public override bool CanPasteToDocument(DrawingDocument destination)
        {
            // Pasting into any destination document is allowed.
            return true;
        }
        internal override bool CanEditElementProperty()
        {
            // Properties of this element cannot be edited while it sits inside a macro drawing.
            return this.Drawing is Macro ? false : true;
        }

        /// <summary>
        /// Creates the disconnect behavior on first use and reuses the same instance after that.
        /// </summary>
        internal override BaseDisconnectBehavior GetDisconnectBehavior()
        {
            if (_disconnectBehavior != null)
                return _disconnectBehavior;
            var pr = (PropertyElementNet)this.property;
            return _disconnectBehavior = new VariableDisconnectBehavior(this, BaseViewModel.GetPropertyName(() => pr.VariableDescriptor));
        }

        #region Compile Methods

        /// <summary>
        /// Compiler analysis step. It moves the writing element of this variable out of the data's
        /// end-of-cycle list and yields it as a linked element, but only when that writer is in the
        /// list, the variable is not retain, and the writer's StoreMode is not AfterLoading.
        /// Otherwise it yields nothing.
        /// </summary>
        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
        {
            var property = Element.GetProperty<ElementNetReading.PropertyElementNet>(this);
            var variableDescriptor = property.VariableDescriptor;
            var writingElement = property.VariableDescriptor.WritingElement;
            if (writingElement == null || data.GetElementsFromEndOfCycle().ToList().IndexOf(writingElement) < 0
                || variableDescriptor.IsRetain || ((PropertyElementNet)writingElement.Property).StoreMode == StoreMode.AfterLoading)
                yield break;
            // This is an iterator, so the removal happens only when the caller enumerates past
            // this point.
            data.RemoveFromEndOfCycle(writingElement);
            yield return writingElement;
        }

        #endregion

        protected override string GetToolTipContent()
        {
            // Starts with the element comment converted to HTML, or with empty text when there is
            // no comment.
            StringBuilder toolTip = new StringBuilder((((PropertyElement)GetProperties()).Comment?.ToString()).ToHtml());
            DrawingSimulationService simulationService = Drawing?.GetMainView()?.GetServiceOfType(typeof(DrawingSimulationService)) as DrawingSimulationService;
            if (simulationService != null && simulationService.Enabled)
            {
                // The two line breaks are added only when a comment precedes the simulation note.
                if (toolTip.Length > 0)
                    toolTip.Append("<br/><br/>");
                toolTip.Append("<font color='MediumBlue'><i>" + Resources.String644 + "</i></font>");
            }    

            return toolTip.ToString();
        }

        /// <summary>
        /// Checks the element against a device description. No description counts as compatible. A
        /// macro drawing always fails. Otherwise the device must have a Net storage.
        /// </summary>
        public virtual bool CheckCompatibility(DeviceDescription description, out string error)
        {
            error = null;
            if (description == null)
                return true;

            if (Drawing is Macro)
            {
                // Inside a parent, the message is formatted with the element's descriptor text.
                // Otherwise a message specific to macros is used.
                error = Parent != null
                    ? string.Format(Resources.String324, Descriptor)
                    : Resources.NetworkElementNotSupportedInMacro;
                return false;
            }

            if (DeviceDescription.ExistTypeStorage(description, StorageType.Net))
                return true;
            // The same choice is made when the device lacks Net storage, but the message then
            // formats the element through ToString.
            error = Parent != null
                    ? string.Format(Resources.String324, Descriptor)
                    : string.Format(Resources.String430, this);
            return false;
        }

        public override string ToString()
        {
            // Shows the resource label followed by the title.
            return Resources.InputNetworkVariable + " " + title;
        }

        #region DomainLayer
        /// <summary>
        /// Получает переменную по ссылке из элемента данных
        /// </summary>
        /// <returns>Переменную</returns>
        public virtual IRealVariable GetVariable(ProgramCode program)
        {
            // Resolves the real variable through the element's single descriptor, which must
            // implement IVariableStorage or the cast throws.
            return ((IVariableStorage)GetVariableDescriptors().Single()).GetVariable(program);
        }
        #endregion
        
        /// <summary>
        /// Property object shared by reading elements and ScatteredWriting elements. It stores the
        /// variable id and settings, and runs the link and undo steps when the variable changes.
        /// </summary>
        [Serializable]
        internal class PropertyElementNet : PropertyElement,
            ProgramRelayFBD.DomainLayer.Interfaces.IElementVariableProperty, IDisposable
        {
            internal const string VariableDescriptorPropertyName = "VariableDescriptor";

            /// <summary>
            /// Устаревшее.
            /// </summary>
            [Obsolete("Устаревшее!")]
            private AddressOutside dataForAccess;

            /// <summary>
            /// Range 0 to 65535. OnVariableDescriptorChanged converts it to the new variable's
            /// type.
            /// </summary>
            private ValuePropertyEx defaultValue;

            /// <summary>
            /// Not serialized, so a deserialized object always starts as not disposed.
            /// </summary>
            [NonSerialized]
            private bool _disposed;

            /// <summary>
            /// The only stored link to the variable. The descriptor is looked up from this id on
            /// every access.
            /// </summary>
            private Guid _variableId;

            /// <summary>
            /// Added in data version 2. Older data leaves the default enum value here.
            /// </summary>
            [OptionalField(VersionAdded = 2)]
            private StoreMode _storeMode;

            /// <summary>
            /// Added in data version 3. Older data leaves it null until OnDeserialized fills in the
            /// 0.001 default.
            /// </summary>
            [OptionalField(VersionAdded = 3)]
            private ValuePropertyEx _tolerance;

            /// <summary>
            /// Устаревшее. Не удалено для поддержки старых проектов.
            /// </summary>
            [Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
            private event EventHandler<EventArgs> AddressFromOutsideChanged;

            /// <summary>
            /// Возвращает дескриптор привязанной переменной.
            /// </summary>
            [MyCategory("String55")]
            [MyDisplayName("String538")]
            [Editor(typeof(NetworkVariableEditor), typeof(UITypeEditor))]
            [NoMacro]
            public BaseVariableInfo VariableDescriptor
            {
                get
                {
                    // Both branches fall back to EmptyVariableInfo.Instance, so the getter never
                    // returns null: outside a DrawingDocument, or when the id is unknown there,
                    // the result is the shared empty descriptor.
                    DrawingDocument document = element.Drawing as DrawingDocument;
                    if (document == null)
                        return EmptyVariableInfo.Instance;
                    return (BaseVariableInfo)document.GetVariableDescriptor(_variableId) ?? EmptyVariableInfo.Instance;
                }
                set
                {
                    // Setting the same variable again does nothing. OnVariableDescriptorChanging
                    // can still veto the change, and it must run while _variableId still holds the
                    // old id, because it reads the previous descriptor through this getter.
                    if (_variableId == value.UniqueId || !OnVariableDescriptorChanging(value))
                        return;
                    _variableId = value.UniqueId;
                    OnVariableDescriptorChanged();
                }
            }

            /// <summary>
            /// By the ShouldSerialize naming convention, tells the designer that the value counts
            /// as set only when a real variable is bound.
            /// </summary>
            private bool ShouldSerializeVariableDescriptor()
            {
                return VariableDescriptor != EmptyVariableInfo.Instance;
            }

            /// <summary>
            /// Устаревшее. Не удалено для поддержки старых проектов.
            /// </summary>
            [Obsolete("Устаревшее.")]
            [Browsable(false)]
            public AddressOutside AddressFromOutside => dataForAccess;

            [MyCategory("String55")]
            [MyDisplayName("String260")]
            [MyDescription("String261")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [BrowsableOfRetain()]
            [ExternalProperty("Value")]
            public ValuePropertyEx DefaultValue => VariableDescriptor?.DefaultValue;

            private bool ShouldSerializeDefaultValue()
            {
                return false;
            }


            [MyCategory("String55")]
            [MyDisplayName("String195")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [RefreshProperties(RefreshProperties.All)]
            [DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable",
                Value = VariableType.None,
                IsNegative = true)]
            public VariableType ValueType => VariableDescriptor.TypeVariable;

            private bool ShouldSerializeValueType()
            {
                return false;
            }


            [MyCategory("String55")]
            [MyDisplayName("String299")]
            [MyDescription("String300")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [DependentBrowsable(NameProperty = "ValueType", Value = VariableType.Float)]
            public EnumOrderFloat OrderRegister
            {
                get
                {
                    // Finds the first RS-485 device whose variable list contains this descriptor's
                    // model. The cast requires a network descriptor.
                    var variableInfo = VariableDescriptor;
                    var deviceInfo = Program.MainForm.Presenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.GetDeviceVariables().ToList().IndexOf(((INetworkVariableInfo)variableInfo).VariableModel) >= 0);
                    // Register order is Reverse only when the matching device has
                    // IsElderRegForward set. No device, or the flag off, gives Default.
                    if (deviceInfo == null || deviceInfo.IsElderRegForward == false)
                        return EnumOrderFloat.Default;
                    return EnumOrderFloat.Reverse;
                }
            }

            private bool ShouldSerializeOrderRegister()
            {
                return false;
            }


            [MyCategory("String55")]
            [MyDisplayName("String301")]
            [MyDescription("String302")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [DependentBrowsable(NameProperty = "ValueType", Value = VariableType.Float)]
            public EnumOrderFloat OrderByte
            {
                get
                {
                    var variableInfo = VariableDescriptor;
                    var deviceInfo = Program.MainForm.Presenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.GetDeviceVariables().ToList().IndexOf(((INetworkVariableInfo)variableInfo).VariableModel) >= 0);
                    // Same lookup as OrderRegister, but driven by the device's IsElderByteForward
                    // flag.
                    if (deviceInfo == null || deviceInfo.IsElderByteForward == false)
                        return EnumOrderFloat.Default;
                    return EnumOrderFloat.Reverse;
                }
            }

            private bool ShouldSerializeOrderByte()
            {
                return false;
            }


            [MyCategory("AdvancedSettings")]
            [MyDisplayName("String661")]
            [MyDescription("String660")]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [DependentBrowsable(NameProperty = "VariableDescriptor.IsVirtual", Value = false)]
            [DependentBrowsable(NameProperty = "VariableDescriptor.IsRetain", Value = false)]
            [DependentBrowsable(NameProperty = "IsElementForReading", Value = false)]
            public StoreMode StoreMode
            {
                // The stored mode. Changes go through OnStoreModeChanging.
                get { return _storeMode; }
                set
                {
                    if (!OnStoreModeChanging(value))
                        return;
                    _storeMode = value;
                }
            }

            private bool ShouldSerializeStoreMode()
            {
                return false;
            }

            [MyCategory("AdvancedSettings")]
            [MyDisplayName("Tolerance")]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = "ParentElement.TypeFB", Value = FB.ScatteredWriting)]
            [DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable", Value = VariableType.Float)]
            [DependentBrowsable(NameProperty = "VariableDescriptor.WritingElement", Value = null, IsNegative = true)]
            [DeviceBrowsable(ContainersVersion = 2)]
            public ValuePropertyEx Tolerance
            {
                get { return _tolerance; }
                set { }
            }

            [Browsable(false)]
            public Guid VariableUniqueId => _variableId;

            private bool ShouldSerializeTolerance()
            {
                return false;
            }

            internal bool IsElementForReading
            {
                // Compares exact types, so any subclass of ElementNetReading reports false here
                // and can show StoreMode.
                get { return typeof(ElementNetReading) == element.GetType(); }
            }

            /// <summary>
            /// конструктор без параметров
            /// </summary>
            public PropertyElementNet()
            {
            }

            internal PropertyElementNet(Element element) : base(element)
            {
                // A new element starts with default value 0 in the range 0 to 65535 and tolerance
                // 0.001.
                defaultValue =
                    new ValuePropertyEx(0L, 0L, (long)ushort.MaxValue);
                _tolerance = CreateToleranceProperty();
            }

            private PropertyElementNet(Element element, ElementSnapshot elementSnapshot) : base(element, elementSnapshot)
            {
            }

            internal static PropertyElementNet FromReadingElement(Element element, ElementNetReadingSnapshot elementSnapshot)
            {
                // Reading snapshots supply the default value. StoreMode keeps its default, and
                // tolerance gets 0.001.
                return new PropertyElementNet(element, elementSnapshot.ElementSnapshot)
                {
                    defaultValue =
                        new ValuePropertyEx(elementSnapshot.DefaultValue, 0L, (long)ushort.MaxValue),
                    _variableId = elementSnapshot.VariableInfoUId,
                    _tolerance = CreateToleranceProperty()
                };
            }

            internal static PropertyElementNet FromWritingElement(Element element, ElementNetWritingSnapshot elementSnapshot)
            {
                // Writing snapshots reset the default value to 0 and take the store mode and
                // tolerance from the snapshot.
                return new PropertyElementNet(element, elementSnapshot.ElementSnapshot)
                {
                    defaultValue =
                        new ValuePropertyEx(0L, 0L, (long)ushort.MaxValue),
                    _variableId = elementSnapshot.VariableInfoUId,
                    _storeMode = elementSnapshot.StoreMode,
                    _tolerance = CreateToleranceProperty(elementSnapshot.Tolerance)
                };
            }

            private static ValuePropertyEx CreateToleranceProperty(float value = 0.001f)
            {
                // Wraps a plain float. The default 0.001 is also what OnDeserialized fills in.
                return new ValuePropertyEx(value);
            }

            /// <summary>
            /// Присоединяет к свойствам обработчики событий
            /// </summary>
            public override sealed void AttachToEvents()
            {
                base.AttachToEvents();

                // The handler is attached after the base subscriptions and, in DetachFromEvents,
                // detached before them.
                comment.Event.ValueChanged += Comment_ValueChanged;
            }
            /// <summary>
            /// Устаревшее. Не удалено для поддержки старых проектов.
            /// </summary>
            [Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
            private void PropertyElementNet_AddressFromOutsideChanged(object sender, EventArgs e)
            {
            }

            /// <summary>
            /// Устаревшее. Не удалено для поддержки старых проектов.
            /// </summary>
            [Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
            private void Name_ValueChanged(object source, EventArgs args)
            {
            }

            /// <summary>
            /// Отсоединяет от свойств обработчики событий
            /// </summary>
            public override sealed void DetachFromEvents()
            {
                comment.Event.ValueChanged -= Comment_ValueChanged;

                base.DetachFromEvents();
            }

            private bool OnStoreModeChanging(StoreMode newValue)
            {
                // A retain variable accepts only AfterLoading. For example, switching a retain
                // variable's element to any other mode is ignored, while a non-retain one takes
                // any value.
                return !VariableDescriptor.IsRetain || newValue == StoreMode.AfterLoading;
            }

            private void Comment_ValueChanged(object source, EventArgs args)
            {
                BaseVariableInfo variableInfo = VariableDescriptor;
                // Copies the element comment into the bound descriptor. Nothing is written when no
                // variable is bound.
                if (variableInfo != EmptyVariableInfo.Instance)
                {
                    variableInfo.Comment = comment.Value.ToString();
                }
            }

            /// <summary>
            /// Вызывается перед изменением переменной
            /// </summary>
            /// <param name="newVariable">новая переменная</param>
            private bool OnVariableDescriptorChanging(BaseVariableInfo newVariable)
            {
                // Captured before the id changes, so the element can be removed from the old
                // descriptor and the old value recorded for undo.
                BaseVariableInfo prevVariable = VariableDescriptor;
                if (element.TypeFB == FB.ScatteredWriting)
                {
                    ElementStoreService loadService = ElementStoreService.Instance;
                    // For writers, the store service can refuse the new variable, which cancels
                    // the whole change.
                    if (!loadService.CanChangeVariableDescriptor(element, newVariable))
                        return false;

                    loadService.RemoveElementFromVariableDescriptor(element, prevVariable);
                }
                else
                {
                    ElementLoadService loadService = ElementLoadService.Instance;
                    loadService.CanChangeVariableDescriptor(element, newVariable);
                    loadService.RemoveElementFromVariableDescriptor(element, prevVariable);
                }
                var document = element.Drawing;
                HistoryManager history = (HistoryManager)document?.GetServiceOfType(typeof(HistoryManager));
                // Without a document or history manager, the change is allowed without an undo
                // record.
                if (history == null)
                    return true;

                if (history != null)
                {
                    // Opens a group transaction only if none is running, so the change can join an
                    // action already in progress.
                    if (!history.StartedGroup)
                    {
                        history.StartTransaction(() => new GroupAction("VariableDescriptor Changed", document));
                    }
                    // Records the previous descriptor under the property name, so undo restores
                    // the old variable.
                    history.Record(() => new PropertyChangedAction(this,
                        new StateProperty(BaseViewModel.GetPropertyName(() => VariableDescriptor),
                            prevVariable), document, true));
                }

                return true;
            }

            /// <summary>
            /// Вызывается после смены переменной
            /// </summary>
            private void OnVariableDescriptorChanged()
            {
                // Reads the descriptor again, now resolved from the new id.
                var newVariableDescriptor = VariableDescriptor;
                var propName = BaseViewModel.GetPropertyName(() => VariableDescriptor);
                VariableType newType;
                if (element.TypeFB == FB.ScatteredWriting)
                {
                    // The writer registers with the store service and then links to every reader
                    // of the variable, selecting each reader it actually linked.
                    newType = ElementStoreService.Instance.LinkVariableDescriptorWithElement(newVariableDescriptor, element, propName);
                    foreach (Element reader in newVariableDescriptor.GetReadVariables())
                        if (element.LinkWithElement(reader))
                            reader.Select(true);
                }
                else
                {
                    // A reader registers with the load service, links to the variable's writer,
                    // and selects that writer if a link was made.
                    newType = ElementLoadService.Instance.LinkVariableDescriptorWithElement(newVariableDescriptor, element, propName);
                    Element writer = newVariableDescriptor.WritingElement;
                    if (element.LinkWithElement(writer))
                        writer.Select(true);
                }
                // Every port takes the variable type returned by the service. A null port
                // collection is treated as empty.
                foreach (PortConnection port in element.Ports ?? new NPortCollection())
                {
                    port.TypeLine = newType;
                }
                // The default value is converted unless the type is None, which keeps the previous
                // type when nothing is bound.
                if (newType != VariableType.None)
                    defaultValue.ConvertToNewType(newType);
                string desc = newVariableDescriptor.Comment;
                // A non-empty variable comment replaces the element comment. An empty one leaves
                // it unchanged.
                if (!string.IsNullOrEmpty(desc))
                {
                    comment.Value = desc;
                }
                // Raises property change for the form that hosts the main view, if there is one.
                IFormView activeForm = element.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
                if (activeForm != null)
                    OnPropertyChanged(activeForm);
            }

            internal void SetVariableId(Guid variableId)
            {
                // Writes the id directly, skipping the setter's checks, history, relinking and
                // type updates.
                this._variableId = variableId;
            }
            
            [Obsolete]
            protected override void OnDeserialized(StreamingContext sc)
            {
                // Fills in fields absent from older data before the base handler runs.
                if (defaultValue == null) defaultValue = new ValuePropertyEx(0L, 0L, (long)ushort.MaxValue);
                if (_tolerance == null)
                    _tolerance = CreateToleranceProperty();


                base.OnDeserialized(sc);
            }


            #region ICloneable Members

            /// <summary>
            /// создает копию свойств элемента
            /// </summary>
            /// <returns>копия свойств элемента</returns>
            public override object Clone()
            {
                var result = (PropertyElementNet)base.Clone();
                // Deep copies of the value properties mean that edits on the clone do not affect
                // the original. The variable id is copied so both stay bound to the same variable.
                result.defaultValue = (ValuePropertyEx)defaultValue.Clone();
                result._tolerance = (ValuePropertyEx)_tolerance.Clone();
                result._variableId = _variableId;
                return result;
            }
            #endregion

            #region IDisposable Members

            private void Dispose(bool disposing)
            {
                // The _disposed flag makes a second Dispose call a no-op, so handlers are detached
                // only once.
                if (!_disposed)
                {
                    if (disposing)
                    {
                        DetachFromEvents();
                    }
                    _disposed = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            #endregion
        }

        /// <summary>
        /// Ignores propertyName and goes through the VariableDescriptor setter, so the veto, undo
        /// record and relinking all apply. The argument must be a BaseVariableInfo.
        /// </summary>
        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            PropertyElementNet property = (PropertyElementNet)this.Property;
            property.VariableDescriptor = (BaseVariableInfo)variableDescriptor;
        }

        public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Always yields exactly one item, EmptyVariableInfo when nothing is bound, which the
            // Single() calls elsewhere rely on.
            yield return ((PropertyElementNet)property).VariableDescriptor;
        }
    }
}
