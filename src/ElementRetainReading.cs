/*
 * Defines two obsolete retain elements. The reading element owns a name, cut to three characters,
 * and a value type, and pushes both to its linked ElementRetain elements. The writing element's
 * ReferenceVariable selects a reading element; when it changes, the writer relinks to it and
 * copies its title and port type. Neither element compiles: both BuildToProgram methods throw, and
 * the reader's analysis only returns its linked elements.
 */
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using System.Runtime.Serialization;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Properties;
using Owen.Compiling;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD;

/// <summary>
/// Логическое чтение ретенционной переменной
/// </summary>
[Serializable]
[Obsolete("Устарело.")]
public sealed class ElementRetainReading : ElementRetain, IPreBuilding
{
    /// <summary>
    /// Reset to -1 by CreateNonSerializedObjects and PreBuilding.
    /// </summary>
    private int indexVariable = -1;

    [Serializable]
    internal class PropertyRetainReading : PropertyElement
    {
        ValuePropertyEx name;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String56))]
        [MyDescription(nameof(Resources.String59))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx Name
        {
            get
            {
                return name;
            }
            set
            {
                var element = (ElementRetainReading)this.ParentElement;
                var name = value.Value.ToString();
                // Names are cut to three characters: "ABCDE" becomes "ABC", which becomes both
                // this element's title and every linked retain element's title.
                if (name.Length > 3)
                {
                    name = name.Substring(0, 3);
                }
                element.Title = name;
                this.name = new ValuePropertyEx(name);

                foreach (var item in element.GetLinkedElements().OfType<ElementRetain>())
                {
                    item.Title = name;
                }
            }
        }

        /// <summary>
        /// Under the ShouldSerialize convention returning false, the grid treats Name as never
        /// changed from its default.
        /// </summary>
        private bool ShouldSerializeName()
        {
            return false;
        }

        PortConnection port;

        [Browsable(false)]
        public PortConnection Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
            }
        }

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String195))]
        [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
        public VariableType ValueType
        {
            get
            {
                var element = (ElementRetain)this.ParentElement;
                // With no ports the type reads as Analog; otherwise it is the first port's line
                // type.
                if (element.Ports == null || element.Ports.ChildrenCount() <= 0)
                {
                    return VariableType.Analog;
                }

                return ((PortConnection)element.Ports.GetChildAt(0)).TypeLine;
            }
            set
            {
                var element = (ElementRetainReading)this.ParentElement;
                var port = element.Ports.ChildrenCount() > 0 ? element.Ports.GetChildAt(0) as PortConnection : null;
                // The element's own port must accept the type, and so must each linked element's
                // first port.
                if (!port.IsTypeCompatible(value))
                {
                    throw new InvalidOperationException(Resources.String196);
                }

                foreach (ElementRetain item in element.GetLinkedElements())
                {
                    var itemPort = item.Ports.GetChildAt(0) as PortConnection;
                    if (itemPort != null)
                    {
                        if (!itemPort.IsTypeCompatible(value))
                        {
                            throw new InvalidOperationException(Resources.String197);
                        }
                        itemPort.TypeLine = value;
                    }
                }

                port.TypeLine = value;

                // The default value is converted after the ports, so it matches the new type.
                defaultValue.ConvertToNewType(value);
            }
        }

        ValuePropertyEx defaultValue;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String260))]
        [MyDescription(nameof(Resources.String261))]
        [TypeConverter(typeof(ValueTypeConverter))]
        public ValuePropertyEx DefaultValue
        {
            get
            {
                return defaultValue;
            }
            set
            {
                defaultValue = value;
            }
        }

        private bool ShouldSerializeValueType()
        {
            return false;
        }

        private bool ShouldSerializeDefaultValue()
        {
            return false;
        }

        public PropertyRetainReading() { }

        internal PropertyRetainReading(Element element)
            : base(element)
        {
            // Starts with an empty name and the same default value that OnDeserialized restores.
            this.name = new ValuePropertyEx(string.Empty);
            this.defaultValue = new ValuePropertyEx(0L, 0L, 1L);
        }

        public override object Clone()
        {
            // Clones get an empty name but their own copy of the default value.
            var clone = base.Clone() as PropertyRetainReading;
            clone.name = new ValuePropertyEx(string.Empty);
            clone.defaultValue = this.defaultValue.Clone() as ValuePropertyEx;
            return clone;
        }

        internal override bool IsBrowsableProperty(PropertyInfo prInfo)
        {
            // Hides properties marked with IsEditMacroAttribute.
            return !prInfo.IsDefined(typeof(IsEditMacroAttribute));
        }

        protected override void OnDeserialized(StreamingContext sc)
        {
            // Serialized data without a default value gets one before base handling runs.
            if (this.defaultValue == null)
            {
                this.defaultValue = new ValuePropertyEx(0L, 0L, 1L);
            }

            base.OnDeserialized(sc);
        }
    }

    public static ElementRetainReading Create(string title)
    {
        var ret = new ElementRetainReading(title)
        {
            descriptor = Resources.String263,
        };
        ret.property = new PropertyRetainReading(ret);
        ret.TypeFB = FB.RETTR;
        return ret;
    }

    public ElementRetainReading() { }

    ElementRetainReading(string title)
        : base(title)
    { }

    public override void CreateNonSerializedObjects()
    {
        base.CreateNonSerializedObjects();
        indexVariable = -1;
    }

    public async override Task OnInsertedElement(IInitializeElementService initializeElementService)
    {
        // Stroke style is cleared before the base insertion logic runs.
        if (this.Style != null && this.Style.StrokeStyle != null)
        {
            this.Style.StrokeStyle = null;
        }

        await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        throw new NotSupportedException();
    }

    protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
    {
        // Analysis follows the linked elements instead of compiling this one.
        return GetLinkedElements();
    }

    public void PreBuilding()
    {
        indexVariable = -1;
    }

    public override string ToString()
    {
        return GetProperty<PropertyRetainReading>(this).Name.ToString();
    }
}

/// <summary>
/// Логическая операция записи в ретенционную переменную
/// </summary>
[Serializable]
[Obsolete("Устарело.")]
public sealed class ElementRetainWriting : ElementRetain
{
    [Serializable]
    internal sealed class PropertyRetainWriting : PropertyElement, IDisposable
    {
        ValuePropertyEx refVariable;

        [MyCategory(nameof(Resources.String55))]
        [MyDisplayName(nameof(Resources.String56))]
        [MyDescription(nameof(Resources.String345))]
        [Editor(typeof(ElementRetainEditor), typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        public ValuePropertyEx ReferenceVariable
        {
            get
            {
                return refVariable;
            }
            set
            {
                refVariable = value;
            }
        }

        private bool ShouldSerializeReferenceVariable()
        {
            return false;
        }

        public PropertyRetainWriting() { }

        public PropertyRetainWriting(Element element)
            : base(element)
        {
            this.refVariable = new ValuePropertyEx(null);
        }

        public override void AttachToEvents()
        {
            base.AttachToEvents();
            // Each handler added here is removed in DetachFromEvents; a new EventHandler for the
            // same method and target compares equal, so removal works.
            this.refVariable.ValueChanged += new EventHandler(refVariable_ValueChanged);
            this.refVariable.ValueChanging += refVariable_ValueChanging;
        }

        private void refVariable_ValueChanging(object sender, CancelableEventArgs e)
        {
            // A reading element that already has links cannot be chosen; the change is cancelled
            // after a message box.
            if (e.NewValue is ElementRetainReading item && item.GetLinkedElements().Any())
            {
                MessageBoxEx.Show(Resources.String432, Brand.Current.AppTitle, MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Exclamation, null, null);
                e.Cancel = true;
            }
        }

        private void refVariable_ValueChanged(object source, EventArgs args)
        {
            var element = (ElementRetain)this.ParentElement;
            var value = refVariable.Value as ElementRetainReading;
            // Any value other than a reading element throws here.
            if (value is null)
            {
                throw new InvalidOperationException();
            }

            // Old partners are deselected before unlinking so none stays highlighted.
            var oldLinks = element.GetLinkedElements().ToList();
            if (oldLinks.Count > 0)
            {
                foreach (var item in oldLinks)
                {
                    item.Deselect(false);
                }

                element.UnlinkFromAllElements();
            }

            // Title and selection are copied only if linking succeeds; the port type is copied in
            // either case.
            if (LinkElements(value, element))
            {
                value.Select(true);
                element.Title = value.Title;
            }

            var port = element.Ports.GetChildAt(0) as PortConnection;
            if (port != null)
            {
                var type = ((ElementRetainReading.PropertyRetainReading)value.Property).ValueType;
                if (!port.IsTypeCompatible(type))
                {
                    throw new InvalidOperationException(Resources.String196);
                }
                port.TypeLine = type;
            }

            // The property view is found among the main view's parents and refreshed if present.
            var iPropertiesControl = element.Drawing?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
            if (iPropertiesControl != null)
            {
                OnPropertyChanged(iPropertiesControl);
            }
        }

        public override void DetachFromEvents()
        {
            base.DetachFromEvents();
            this.refVariable.ValueChanged -= new EventHandler(refVariable_ValueChanged);
            this.refVariable.ValueChanging -= refVariable_ValueChanging;
        }

        public override object Clone()
        {
            var clone = base.Clone() as PropertyRetainWriting;
            clone.refVariable = new ValuePropertyEx(null);
            return clone;
        }

        internal override bool IsBrowsableProperty(PropertyInfo prInfo)
        {
            return !prInfo.IsDefined(typeof(IsEditMacroAttribute));
        }

        [NonSerialized]
        private bool disposed = false;
        // Інтерфейс IDisposable
        void Dispose(bool disposing)
        {
            // Disposing detaches the event handlers once; later calls do nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    this.DetachFromEvents();
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public static ElementRetainWriting Create(string title)
    {
        var ret = new ElementRetainWriting(title) { descriptor = Resources.String262 };
        ret.property = new PropertyRetainWriting(ret);
        // Writers are created with block type RETTW and an empty reference variable.
        ret.TypeFB = FB.RETTW;
        return ret;
    }

    public ElementRetainWriting() { }

    ElementRetainWriting(string title)
        : base(title)
    { }

    public async override Task OnInsertedElement(IInitializeElementService initializeElementService)
    {
        await base.OnInsertedElement(initializeElementService).WithAggregatedExceptions();

        // Inserting a writer marks the main form's program for rebuild.
        Program.MainForm.SetNeedUpdateProgram();
    }

    protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
    {
        throw new NotSupportedException();
    }

    internal override void OnRemovingElement()
    {
        // Removing a writer only flags the main form's program for rebuild.
        Program.MainForm.SetNeedUpdateProgram();
    }
}
