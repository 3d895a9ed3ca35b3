/*
 * Implements a scheme block that stores its input into a document variable. The block finds that
 * variable through a Guid kept in its nested property object and does not hold the variable
 * itself. PropertyElementSTORE resolves the Guid through the DrawingDocument on every read and
 * forwards type, retain and default-value edits to the descriptor. When the descriptor changes, it
 * checks the change with ElementStoreService, records undo history and relinks reading elements
 * and port line types. During compilation GetLinkedElementsForAnalise may reserve a temporary
 * variable index and an end-of-program copy step, and GetVariable and
 * CreateElementThatUpdateStorageContainer later read that index to choose where the block writes.
 */
using ProgramRelayFBD.MVP;
using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.General;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using EventArgs = System.EventArgs;
using ExtensionMethods = Owen.ExternalInterfaces.ExtensionMethods;
using ICommand = Owen.ExternalInterfaces.ICommand;
using Resources = ProgramRelayFBD.Properties.Resources;
using Simulator;

namespace ProgramRelayFBD
{
    [Serializable]
    internal sealed class ElementVarSTORE : ElementVariable, IPreBuilding
    {
        /// <summary>
        /// Index of the temporary program variable reserved during analysis, or -1 when none was
        /// reserved. It is 0 after construction or deserialization, and GetVariable treats 0 as a
        /// valid index, so GetLinkedElementsForAnalise must be enumerated before BuildToProgram.
        /// </summary>
        [NonSerialized]
        private int _intermediateVariableIndex;

        /// <summary>
        /// Sets none of the fields that the other two constructors initialise.
        /// </summary>
        public ElementVarSTORE()
        {
        }

        /// <summary>
        /// Property-grid object for the block. It keeps only the Guid of the chosen variable, and
        /// every descriptor-backed property reads through VariableDescriptor, so changes made to
        /// the variable elsewhere are seen here without copying.
        /// </summary>
        [Serializable]
        internal class PropertyElementSTORE : PropertyElement, IElementVariableProperty, IDisposable
        {
            /// <summary>
            /// Legacy name, read only by CompatibilityOldProjects as the new variable's name when
            /// present.
            /// </summary>
            private ValueProperty name;

            /// <summary>
            /// Guid of the linked variable descriptor; Guid.Empty after
            /// ResetLinkWithVariableDescriptor.
            /// </summary>
            private Guid idVariable;

            /// <summary>
            /// Optional so that data written before this field existed still deserializes; the enum
            /// then keeps its default value.
            /// </summary>
            [OptionalField]
            private StoreMode _storeMode;

            /// <summary>
            /// Also optional; OnDeserialized fills a missing value with the 0.001 default.
            /// </summary>
            [OptionalField]
            private ValuePropertyEx _tolerance;

            /// <summary>
            /// Leaves _tolerance null; OnDeserialized fills it if it is still null.
            /// </summary>
            public PropertyElementSTORE()
            {
            }

            /// <summary>
            /// New blocks start with the default tolerance and with idVariable at Guid.Empty.
            /// </summary>
            internal PropertyElementSTORE(Element element) : base(element, (string)null)
            {
                _tolerance = CreateToleranceProperty();
            }

            /// <summary>
            /// Restores mode, variable link and tolerance from a snapshot, wrapping the saved
            /// tolerance in a new ValuePropertyEx instead of using the default.
            /// </summary>
            internal PropertyElementSTORE(Element element, ElementVarStoreSnapshot elementVarStoreSnapshot)
                : base(element, elementVarStoreSnapshot.ElementSnapshot)
            {
                _storeMode = elementVarStoreSnapshot.StoreMode;
                idVariable = elementVarStoreSnapshot.VariableInfoUId;
                _tolerance = new ValuePropertyEx(elementVarStoreSnapshot.Tolerance);
            }

            #region Properties

            /// <summary>
            /// Property name passed to SetWritingElement so the descriptor records which property
            /// of this block references it.
            /// </summary>
            internal const string VariableDescriptorPropertyName = "VariableDescriptor";

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String538))]
            [Editor(typeof(VariableEditor), typeof(UITypeEditor))]
            [NoMacro]
            [RefreshProperties(RefreshProperties.All)]
            public BaseVariableInfo VariableDescriptor
            {
                // Looks the descriptor up by Guid on each read. It returns the shared
                // EmptyVariableInfo.Instance when the block is not on a DrawingDocument or the
                // Guid is unknown, so callers compare against that instance rather than against
                // null.
                get
                {
                    var doc = element.Drawing as DrawingDocument;
                    if (doc == null)
                        return EmptyVariableInfo.Instance;
                    var variable = (BaseVariableInfo)doc.GetVariableDescriptor(idVariable) ??
                                   EmptyVariableInfo.Instance;
                    return variable;
                }

                // Assigning the same variable does nothing. Otherwise OnVariableDescriptorChanging
                // may veto the change, and only on approval is the Guid replaced and
                // OnVariableDescriptorChanged run, in that order, because the latter reads the new
                // descriptor through the getter.
                set
                {
                    if (idVariable != value.UniqueId && OnVariableDescriptorChanging(value))
                    {
                        idVariable = value.UniqueId;
                        OnVariableDescriptorChanged();
                    }
                }
            }

            /// <summary>
            /// Reports a value only when a real variable is linked.
            /// </summary>
            private bool ShouldSerializeVariableDescriptor()
            {
                return VariableDescriptor != EmptyVariableInfo.Instance;
            }

            [Browsable(false)]
            public ValuePropertyEx Tolerance => _tolerance;

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String56))]
            [MyDescription(nameof(Resources.String59))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [Browsable(false)]
            [Obsolete("Устаревшее. Сохранено для совместимости со старыми проектами.")]
            public ValueProperty Name
            {
                get { return name; }
                set { name = value; }
            }

            /// <summary>
            /// By the property-grid convention, false means the property never counts as changed
            /// and is not written by designer serialization; the other ShouldSerialize methods here
            /// that return false behave the same way.
            /// </summary>
            private bool ShouldSerializeName()
            {
                return false;
            }

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String195))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable",
                Value = VariableType.Undefined, IsNegative = true)]
            [ReadOnly(true)]
            public VariableType ValueType
            {
                // Reads and writes the descriptor's type directly; the grid shows it read-only and
                // hides it while the type is Undefined.
                get => VariableDescriptor.TypeVariable;
                set => VariableDescriptor.TypeVariable = value;
            }

            private bool ShouldSerializeValueType()
            {
                return false;
            }

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String346))]
            [MyDescription(nameof(Resources.String347))]
            [TypeConverter(typeof(BooleanTypeConverter))]
            [RefreshProperties(RefreshProperties.All)]
            [DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable",
                Value = VariableType.Undefined, IsNegative = true)]
            [NoMacro]
            [BrowsableOfRetain]
            [DeviceBrowsable(ContainersVersion = 2, IsNegative = true)]
            public bool IsRetain
            {
                get => VariableDescriptor.IsRetain;
                // Writes through to the shared descriptor and then asks the document to rebuild
                // the user program, since retain state decides in GetLinkedElementsForAnalise
                // whether a temporary variable is reserved.
                set
                {
                    VariableDescriptor.IsRetain = value;
                    ((element?.Drawing as IUpdateUserProgramService))?.SetNeedUpdateProgram();
                }
            }

            private bool ShouldSerializeIsRetain()
            {
                return false;
            }

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String260))]
            [MyDescription(nameof(Resources.String261))]
            [TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = nameof(IsRetain), Value = true)]
            [BrowsableOfRetain]
            public ValuePropertyEx DefaultValue
            {
                // Shown only when IsRetain is true; edits the descriptor's default value.
                get => VariableDescriptor.DefaultValue;
                set => VariableDescriptor.DefaultValue = value;
            }

            private bool ShouldSerializeDefaultValue()
            {
                return false;
            }

            /// <summary>
            /// The grid shows this only when the variable is neither virtual nor retained.
            /// </summary>
            [MyCategory(nameof(Resources.AdvancedSettings))]
            [MyDisplayName(nameof(Resources.String661))]
            [MyDescription(nameof(Resources.String660))]
            [TypeConverter(typeof(EnumTypeStandartValuesConverter))]
            [DependentBrowsable(NameProperty = "VariableDescriptor.IsVirtual", Value = false)]
            [DependentBrowsable(NameProperty = "VariableDescriptor.IsRetain", Value = false)]
            public StoreMode StoreMode
            {
                get => _storeMode;
                // Keeps the old mode without any error when OnStoreModeChanging refuses.
                set
                {
                    if (!OnStoreModeChanging(value))
                        return;
                    _storeMode = value;
                }
            }

            /// <summary>
            /// Raw Guid used by CreateSnapshot, read without resolving the descriptor.
            /// </summary>
            [Browsable(false)]
            public Guid VariableUniqueId => idVariable;

            private bool ShouldSerializeStoreMode()
            {
                return false;
            }

            #endregion

            [Obsolete]
            protected override void OnDeserialized(StreamingContext sc)
            {
                // Data saved before _tolerance existed arrives with null, so the default is
                // restored before the base handler runs.
                if (_tolerance == null)
                    _tolerance = CreateToleranceProperty();

                base.OnDeserialized(sc);
            }

            [Obsolete("Устаревшее. Сохранено для совместимости со старыми проектами.")]
            private void Event_ValueChanged(object source, EventArgs args)
            {
            }

            /// <summary>
            /// Adds the comment subscription after the base ones; DetachFromEvents removes it, and
            /// Dispose calls that.
            /// </summary>
            public override void AttachToEvents()
            {
                base.AttachToEvents();
                comment.Event.ValueChanged += comment_ValueChanged;
            }

            public override object Clone()
            {
                // Copies the link Guid and a clone of the tolerance so the copy does not share the
                // ValuePropertyEx instance with this object.
                var prElem = (PropertyElementSTORE)base.Clone();
                prElem.idVariable = idVariable;
                prElem._tolerance = (ValuePropertyEx)_tolerance.Clone();
                return prElem;
            }


            /// <summary>
            /// Drops the link without going through the setter, so there is no veto, history record
            /// or relinking.
            /// </summary>
            internal void ResetLinkWithVariableDescriptor()
            {
                idVariable = Guid.Empty;
            }

            /// <summary>
            /// Pushes comment edits into the linked descriptor and ignores them when no variable is
            /// linked.
            /// </summary>
            private void comment_ValueChanged(object source, EventArgs args)
            {
                var variableDescriptor = VariableDescriptor;
                if (variableDescriptor != EmptyVariableInfo.Instance)
                    variableDescriptor.Comment = comment.ToString();
            }

            /// <summary>
            /// Retained variables may only use StoreMode.AfterLoading. For example, with IsRetain
            /// true any other value returns false and the setter leaves _storeMode unchanged.
            /// </summary>
            private bool OnStoreModeChanging(StoreMode newValue)
            {
                if (IsRetain && newValue != StoreMode.AfterLoading)
                    return false;
                return true;
            }

            /// <summary>
            /// Runs before idVariable changes, so prevVariable is still the old descriptor. Once
            /// ElementStoreService allows the change, the block is detached from the old
            /// descriptor. If the document has a HistoryManager, a group transaction is opened
            /// unless one is already running, and the old value is recorded so undo can restore it.
            /// Returning false leaves everything untouched.
            /// </summary>
            private bool OnVariableDescriptorChanging(BaseVariableInfo newVariable)
            {
                var prevVariable = VariableDescriptor;
                var elementProcessing = ElementStoreService.Instance;
                if (!elementProcessing.CanChangeVariableDescriptor(element, newVariable))
                    return false;
                elementProcessing.RemoveElementFromVariableDescriptor(element, prevVariable);
                var document = element.Drawing;
                var history = (HistoryManager)document?.GetServiceOfType(typeof(HistoryManager));
                if (history != null)
                {
                    if (!history.StartedGroup)
                        history.StartTransaction(() =>
                            new Owen.ExternalInterfaces.History.GroupAction("VariableDescriptor Changed", document));
                    history.Record(() =>
                        new Owen.ExternalInterfaces.History.PropertyChangedAction(this,
                            new Owen.ExternalInterfaces.History.StateProperty(
                                BaseViewModel.GetPropertyName(() => VariableDescriptor), prevVariable), document, true));
                }

                return true;
            }

            /// <summary>
            /// Called after idVariable holds the new Guid. Linking through ElementStoreService
            /// returns the variable type, which goes to the block and to every connected port's
            /// line type. Elements that read the variable are linked and selected, the descriptor
            /// comment replaces the block comment, and the first IFormView above the main view is
            /// told of the change.
            /// </summary>
            private void OnVariableDescriptorChanged()
            {
                var elem = (ElementVarSTORE)element;
                // A block without ports gets an empty collection, so the port loop does nothing.
                var ports = elem.Ports ?? new NPortCollection();
                var variableDescriptor = VariableDescriptor;
                var type = ElementStoreService.Instance.LinkVariableDescriptorWithElement(variableDescriptor, elem,
                    BaseViewModel.GetPropertyName(() => VariableDescriptor));
                foreach (Element element in variableDescriptor.GetReadVariables())
                    if (this.element.LinkWithElement(element))
                        element.Select(true);
                elem.typeVariable = type;
                foreach (PortConnection port in ports)
                    port.TypeLine = type;
                comment.Value = variableDescriptor.Comment;
                var formView = element.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
                if (formView != null)
                    ((PropertyBase)this).OnPropertyChanged(formView);
            }

            public override void DetachFromEvents()
            {
                base.DetachFromEvents();
                comment.Event.ValueChanged -= comment_ValueChanged;
            }

            /// <summary>
            /// Hides every property marked IsEditMacroAttribute before applying the base rules.
            /// </summary>
            internal sealed override bool IsBrowsableProperty(PropertyInfo prInfo)
            {
                if (Attribute.IsDefined(prInfo, typeof(IsEditMacroAttribute)) == true)
                    return false;
                return base.IsBrowsableProperty(prInfo);
            }

            /// <summary>
            /// Sets the link directly, with no veto, history or relinking; CompatibilityOldProjects
            /// registers the descriptor separately.
            /// </summary>
            internal void SetVariableInfo(BaseVariableInfo infoVariable)
            {
                idVariable = infoVariable.UniqueId;
            }

            /// <summary>
            /// Default tolerance for new blocks and for old data that lacks the field.
            /// </summary>
            private static ValuePropertyEx CreateToleranceProperty()
            {
                return new ValuePropertyEx(0.001f);
            }

            #region IDisposable implementation

            /// <summary>
            /// Not serialized, so a deserialized instance starts as not disposed.
            /// </summary>
            [NonSerialized] private bool disposed;

            /// <summary>
            /// A second call does nothing, so event handlers are detached only once.
            /// </summary>
            public void Dispose()
            {
                if (disposed)
                    return;
                DetachFromEvents();
                disposed = true;
            }

            #endregion
        }

        /// <summary>
        /// Builds a new block with -1 and FB.Store passed to the base, a fresh property object, and
        /// a 10 by 5 size with left-aligned auto-sizing text.
        /// </summary>
        public ElementVarSTORE(string title, ElementBaseDirector buildDirector)
            : base(title, -1, FB.Store)
        {
            _buildDirector = buildDirector;
            descriptor = Resources.String60;
            property = new PropertyElementSTORE(this);
            sizeElement = new NSizeF(10, 5);
            _textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(sizeElement, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Used only by FromSnapshot; restores the element version and property state from the
        /// snapshot.
        /// </summary>
        private ElementVarSTORE(ElementVarStoreSnapshot snapshot, ElementBaseDirector buildDirector) : base(
            snapshot.ElementSnapshot, buildDirector)
        {
            versionElement = snapshot.Version;
            property = new PropertyElementSTORE(this, snapshot);
            sizeElement = new NSizeF(10, 5);
            _textAutoSizeBehavior = new TextPrimitiveAutoSizeBehavior(sizeElement, HorizontalAlignment.Left);
        }

        /// <summary>
        /// Constructs the block with a VariableStoreDirector, then initialises the shared element
        /// state from the snapshot with a cross cursor.
        /// </summary>
        internal static ElementVarSTORE FromSnapshot(ElementVarStoreSnapshot snapshot)
        {
            var element = new ElementVarSTORE(snapshot,
                new VariableStoreDirector(ElementBuilder.Instance));
            element.InitializeBySnapshot(snapshot.ElementSnapshot, new NInteractivityStyle(string.Empty, CursorType.Cross));

            return element;
        }

        /// <summary>
        /// Adds only the link Guid, store mode, tolerance converted to float, and version to the
        /// common element snapshot.
        /// </summary>
        internal ElementVarStoreSnapshot CreateSnapshot()
        {
            var prop = (PropertyElementSTORE)Property;
            return new ElementVarStoreSnapshot(CreateElementSnapshot(),
                prop.VariableUniqueId,
                prop.StoreMode,
                Convert.ToSingle(prop.Tolerance.Value),
                versionElement);
        }

        /// <summary>
        /// Skips code generation when no variable is available. Otherwise it emits the variable's
        /// Id as an integer constant tagged with the block type, then calls the simulator's block
        /// method for the same type with that variable.
        /// </summary>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            var editableVariable = GetVariable(program);
            if (editableVariable == null)
                return;
            Owen.Compiling.Export.ConstantElement<int>.Create(typeFB, editableVariable.Id).Build(program, compiler, context);

            Simulator.Methods.Blocks[typeFB].Invoke(program, new object[] { editableVariable });
        }

        public override void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            ((PropertyElementSTORE)Property).VariableDescriptor = (BaseVariableInfo)variableDescriptor;
        }

        /// <summary>
        /// When analysis reserved a temporary index, the block writes into that temporary, creating
        /// it as a Preserving variable of the descriptor's type if the program lacks it. Otherwise
        /// it writes straight into the descriptor's own program variable.
        /// </summary>
        private IRealVariable GetVariable(ProgramCode program)
        {
            var baseVariableDescriptor = GetProperty<PropertyElementSTORE>(this).VariableDescriptor;
            if (baseVariableDescriptor == null)
                throw new CompilerException(Resources.VariableDescriptorNotDefined, new[] { this });
            if (_intermediateVariableIndex >= 0)
            {
                var variable = program.GetVariable(_intermediateVariableIndex) ??
                               program.CreateVariable(_intermediateVariableIndex, baseVariableDescriptor.TypeVariable,
                                   StorageType.Preserving);
                return variable;
            }

            return baseVariableDescriptor.GetVariable(program);
        }

        /// <summary>
        /// If ElementStoreService rejects the current descriptor for this block, the link is
        /// dropped. Otherwise the block is registered with the descriptor under the
        /// VariableDescriptor property name and the program is flagged for rebuilding.
        /// </summary>
        protected override void OnVariableInsertedToDocument()
        {
            var prop = (PropertyElementSTORE)Property;
            var variableDescriptor = prop.VariableDescriptor;
            var elementProcessing = ElementStoreService.Instance;
            if (!elementProcessing.CanChangeVariableDescriptor(this, variableDescriptor))
            {
                prop.ResetLinkWithVariableDescriptor();
                return;
            }

            elementProcessing.LinkVariableDescriptorWithElement(variableDescriptor, this, Owen.General.ExtensionMethods.GetPropertyName(() => ((PropertyElementSTORE)Property).VariableDescriptor));
            (Drawing as IUpdateUserProgramService)?.SetNeedUpdateProgram();
        }

        /// <summary>
        /// A pasted block replaces its old links with links to every element that reads the same
        /// variable.
        /// </summary>
        protected override void OnVariablePastedToDocument()
        {
            var variableDescriptor = ((PropertyElementSTORE)Property).VariableDescriptor;
            if (variableDescriptor == null)
                return;
            UnlinkFromAllElements();
            LinkWithElements(variableDescriptor.GetReadVariables());
        }

        /// <summary>
        /// Registers this block as writer only when no existing reference already targets it, so
        /// repeated calls add no duplicates.
        /// </summary>
        protected internal override void RestoreVariableReference()
        {
            var prop = (PropertyElementSTORE)Property;
            if (prop.VariableDescriptor.GetReferences().Any(item => item.EqualsTarget(this)))
                return;
            prop.VariableDescriptor.SetWritingElement(this, PropertyElementSTORE.VariableDescriptorPropertyName);
        }

        /// <summary>
        /// Runs only while no descriptor is linked. The title comes from the block's single text
        /// primitive. A new VariableInfo, typed from the ports and named from the legacy Name or
        /// else that title, is attached to this block as writer, filled from the property object,
        /// linked by Guid and added to the document. Each linked variable element is then
        /// registered as a reader, migrated and pointed at the new Guid.
        /// </summary>
        protected internal override void CompatibilityOldProjects()
        {
            var propEl = (PropertyElementSTORE)Property;
            if (propEl.VariableDescriptor != EmptyVariableInfo.Instance)
                return;
            title = Primitives.Nodes.OfType<NTextPrimitive>().Single().Text;
            var document = (DrawingDocument)Drawing;
            var infoVariable = new VariableInfo(GetVariableTypeFromPorts(Ports))
            {
                NameVariable = propEl.Name?.ToString() ?? title,
                OwnerUniqueId = document.UniqueId
            };
            infoVariable.SetWritingElement(this, PropertyElementSTORE.VariableDescriptorPropertyName);
            infoVariable.CopyFrom(propEl);
            propEl.SetVariableInfo(infoVariable);
            document.AddVariableDescriptor(infoVariable);

            foreach (ElementVariable element in GetLinkedElements().OfType<ElementVariable>())
            {
                infoVariable.AddReadingElement(element, PropertyElementSTORE.VariableDescriptorPropertyName);
                element.CompatibilityOldProjects();
                GetProperty<ElementVariable.PropertyElementVar>(element).SetVariableId(infoVariable.UniqueId);
            }
        }

        /// <summary>
        /// Chooses the update element by whether analysis stored a temporary index for this block's
        /// path. A negative result means the variable is used directly; otherwise
        /// _intermediateVariableIndex is passed along with the tolerance.
        /// </summary>
        public Element CreateElementThatUpdateStorageContainer(BaseVariableInfo variableInfo,
            DataCompiler data, IAdditionalVariableRepository inputVariableRepository)
        {
            var tolerance = ((PropertyElementSTORE)Property).Tolerance.Value;
            if (data.GetTemporaryVariableIndex(GetPathToRootElement()) < 0)
                return ElementThatUpdateStorageContainerParameter.From(variableInfo, tolerance,
                    inputVariableRepository);
            return ElementThatUpdateStorageContainerParameter.FromTemporaryVariable(
                _intermediateVariableIndex, variableInfo, tolerance, inputVariableRepository);
        }

        /// <summary>
        /// An iterator, so nothing here runs until the caller enumerates the result, and it never
        /// yields an element. Enumeration removes the block from the end-of-cycle list and resets
        /// the index to -1. For a non-virtual variable that is retained or uses
        /// StoreMode.AfterLoading, it reserves an index, records it under this block's path and
        /// schedules an end-of-program element that copies the temporary into the descriptor.
        /// </summary>
        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
        {
            data.RemoveFromEndOfCycle(this);
            _intermediateVariableIndex = -1;
            var prop = (PropertyElementSTORE)Property;
            var variableDescriptor = prop.VariableDescriptor;
            if (variableDescriptor == null)
                yield break;
            if (!variableDescriptor.IsVirtual)
            {
                if (variableDescriptor.IsRetain || prop.StoreMode == StoreMode.AfterLoading)
                {
                    _intermediateVariableIndex = data.ReserveVariableIndex();
                    data.AddTemporaryVariableIndex(GetPathToRootElement(), _intermediateVariableIndex);
                    data.AddElementToProgramEnd(
                        new DomainLayer.SchemeModels.Elements.ElementThatCopyToVariableDescriptor(
                            _intermediateVariableIndex, variableDescriptor));
                }
            }
        }

        public override string ToString()
        {
            return Resources.StoreToVariableBlock + " " + title;
        }

        /// <summary>
        /// Removing the block unregisters it as the variable's writer.
        /// </summary>
        protected override void OnRemovingVariableElement()
        {
            var propElement = (PropertyElementSTORE)Property;
            propElement.VariableDescriptor.RemoveWritingVariable(this);
        }

        /// <summary>
        /// Connections are never refused for this block.
        /// </summary>
        internal override bool PermitConnection(ref string message)
        {
            return true;
        }

        /// <summary>
        /// Resets indexVariable to -1 before each build.
        /// </summary>
        public void PreBuilding()
        {
            indexVariable = -1;
        }

        /// <summary>
        /// Handles only the empty-descriptor case: the title is cleared and title-change handling
        /// runs. A linked block keeps its state.
        /// </summary>
        protected override void LoadVariableState(StateMemento memento)
        {
            var propElement = (PropertyElementSTORE)Property;
            var variableDeterminant = propElement.VariableDescriptor;
            if (variableDeterminant == null || variableDeterminant.IsEmpty)
            {
                title = string.Empty;
                OnTitleChanged();
                return;
            }
        }

        /// <summary>
        /// Creates the behaviour once and reuses it on later calls.
        /// </summary>
        internal override BaseDisconnectBehavior GetDisconnectBehavior()
        {
            if (_disconnectBehavior != null)
                return _disconnectBehavior;

            return _disconnectBehavior = new VariableDisconnectBehavior(this,
                BaseViewModel.GetPropertyName(() => ((PropertyElementSTORE)Property).VariableDescriptor));
        }

        /// <summary>
        /// The tooltip shows the block comment converted to HTML.
        /// </summary>
        protected override string GetToolTipContent()
        {
            return Owen.ExternalInterfaces.ExtensionMethods.ToHtml(((PropertyElement)GetProperties()).Comment?.ToString());
        }

        /// <summary>
        /// Yields exactly one descriptor, which is EmptyVariableInfo.Instance when nothing is
        /// linked.
        /// </summary>
        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield return ((PropertyElementSTORE)Property).VariableDescriptor;
        }
    }
}
