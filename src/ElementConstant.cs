/*
 * Defines a diagram element that holds one typed constant and shows it as its title.
 * PropertyElementConstant owns the value holder, and its ValueChanged handler rewrites Title.
 * OnTitleChanged then turns the title into the displayed text through UpdateTextValue, shortening
 * long numbers to scientific notation. The value type has no field of its own: it is read from the
 * first port's line type, and changing it switches the block between FB.Constant and FB.RS.
 * Snapshots, conversion of old projects and the builder contract all read or reshape the same
 * holder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.General;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ElementBuilders = ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    [Serializable]
    internal class ElementConstant : ElementVariable, IBuilderContract, IResizeElement
    {
        /// <summary>
        /// Looks the title primitive up by name on every access; UpdateTextValue treats a null
        /// result as nothing to draw yet.
        /// </summary>
        private NTextPrimitive TextPrimitive => (NTextPrimitive)Primitives.GetChildByName(NameTitlePrimitive);

        public ElementConstant()
        {
        }

        /// <summary>
        /// Leaves the director and property object unset, so GetValueToBuilder falls back to
        /// defaultValue and the int type for such an instance.
        /// </summary>
        public ElementConstant(object defaultValue) : base(-1, VariableType.@int, FB.Constant)
        {
            this.defaultValue = defaultValue;
        }

        public ElementConstant(string title, object defaultValue) : base(title, -1, FB.Constant)
        {
            _buildDirector = CreateDirector();
            descriptor = Resources.String62;
            this.defaultValue = defaultValue;

            // Created last because its constructor reads the default value set just above, through
            // ParentElement.DefaultValue.
            property = new PropertyElementConstant(this);
        }

        private ElementConstant(ElementConstantSnapshot snapshot, ElementBaseDirector buildDirector) : base(snapshot.ElementSnapshot, buildDirector)
        {
            versionElement = snapshot.Version;
            _buildDirector = buildDirector;
            descriptor = snapshot.ElementSnapshot.Descriptor;
            property = new PropertyElementConstant(this, snapshot);
        }

        internal static ElementConstant FromSnapshot(ElementConstantSnapshot snapshot)
        {
            // The director is always built for an int output; the real type is taken from the
            // snapshot's first port by the property constructor, and InitializeBySnapshot runs
            // only once that property object exists.
            ElementConstant instance = new ElementConstant(snapshot, CreateDirector(VariableType.@int));
            instance.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            return instance;
        }

        public ElementConstantSnapshot CreateSnapshot()
        {
            PropertyElementConstant prop = (PropertyElementConstant)property;
            // Only the raw value and version are stored beside the element snapshot; the value
            // type is recovered later from the port data inside it.
            return new ElementConstantSnapshot(CreateElementSnapshot(), prop.Value.Value, versionElement);
        }

        internal override string GetStyleName()
        {
            return "WHITE";
        }

        internal override NAbilities GetProtection()
        {
            return new NAbilities((AbilitiesMask)8);
        }

        protected override void OnRemovingVariableElement()
        {
        }

        /// <summary>
        /// Возвращает команды контекстного меню элемента
        /// </summary>
        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // A new command is built each time the sequence is enumerated; its click takes the
            // same path as a double click in the given view, and the standard delete command
            // follows it.
            NCommand cmd = new NCommand(new NCommandProperties
            {
                BeginGroup = true,
                Text = Resources.ChangeValue
            });

            cmd.Click += (s, e) =>
            {
                MouseActionService.HandleDoubleClick(this, view);
            };

            yield return cmd;

            yield return contextMenuCommandFactory.CreateDeleteCommand();
        }


        public void UpdateTextValue()
        {
            var buffer = TextPrimitive;
            if (buffer == null)
                return;

            // Titles of up to six characters are shown as they are, and bool titles are never
            // reformatted. Longer numeric titles keep one mantissa decimal: "1234567" parsed by
            // Convert.ToInt64 becomes "1.2E+06", with the decimal separator of the current
            // culture.
            if (title.Length > 6)
            {
                switch (((PropertyElementConstant)property).ValueType)
                {
                    case VariableType.float32:
                        // Parsed with the current culture, the same culture the title handler's
                        // ToString used; "0.0001234" gives "1.2E-04".
                        buffer.Text = string.Format(CultureInfo.CurrentCulture, "{0:#.#E+00}", Convert.ToSingle(title));
                        break;
                    case VariableType.@bool:
                        buffer.Text = title;
                        break;
                    default:
                        buffer.Text = string.Format(CultureInfo.CurrentCulture, "{0:#.#E+00}", Convert.ToInt64(title));
                        break;
                }
            }
            else
            {
                buffer.Text = title;
            }
        }

        protected override void OnTitleChanged()
        {
            UpdateTextValue();
        }

        public override void OnFontChanged()
        {
            throw new NotSupportedException();
        }

        protected override void OnVariableInsertedToDocument()
        {
            // Brings the stored value into the type the port now carries, then raises ValueChanged
            // so that the title is rebuilt from the converted value.
            PropertyElementConstant prop = (PropertyElementConstant)Property;
            prop.Value.ConvertToNewType(prop.ValueType);
            prop.Value.PerformValueChanged();
        }

        protected internal override void RestoreVariableReference()
        {
            
        }

        protected override void OnVariablePastedToDocument()
        {
        }
             

        protected internal override void CompatibilityOldProjects()
        {

            PropertyElementConstant prop = (PropertyElementConstant)Property;

            // Only a value whose runtime type is exactly Int32 is upgraded; any other type is left
            // as it is. For example an int 42 becomes the long 42 and is then converted to the
            // type reported by ValueType.
            if (prop.Value.Value.GetType() != typeof(int))
                return;

            prop.Value.Value = Convert.ToInt64(prop.Value.Value);

            prop.Value.ConvertToNewType(prop.ValueType);
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            // The builder is chosen by the typeFB field and the simulator handler by TypeFB, which
            // OnVariableTypeChanged sets to FB.RS for bool and to FB.Constant otherwise; the
            // handler receives what the builder returned.
            var constantFb = BuilderFactory.Builders[typeFB](program, this);
            Simulator.Methods.Blocks[TypeFB](program, constantFb);
        }

        internal override bool PermitConnection(ref string message)
        {
            return true;
        }

        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
        {
            yield break;
        }

        public override string ToString()
        {
            return Resources.ConstantString;
        }


        #region Implementation IBuilderContract

        /// <summary>
        /// Answers the two names the builder asks for. Without a property object, Value falls back
        /// to defaultValue and ValueType to int; any other name throws NotSupportedException with
        /// that name in the message.
        /// </summary>
        public object GetValueToBuilder(string nameProperty, IProgram program)
        {

            switch (nameProperty)
            {
                case "Value":
                    return property != null ? ((PropertyElementConstant) Property).Value.Value : defaultValue;
                case "ValueType":
                    return property != null ? ((PropertyElementConstant)Property).ValueType : VariableType.@int;
                default:
                    throw new NotSupportedException(string.Format(Resources.String473, nameProperty));
            }
        }

        public int IdFB
        {
            get { return (int)typeFB; }
        }

        #endregion

        protected override void LoadVariableState(StateMemento memento)
        {
        }

        protected override string GetToolTipContent()
        {            
            return  (((PropertyElement)GetProperties()).Comment?.ToString()).ToHtml();
        }

        internal override BaseDisconnectBehavior GetDisconnectBehavior()
        {
            // Created on the first request and cached, so later calls return the same instance.
            return _disconnectBehavior ?? (_disconnectBehavior = new DefaultDisconnectBehavior(this));
        }

        [Serializable]
        internal class PropertyElementConstant : PropertyElement, IDisposable
        {
            ValueProperty value;

            /// <summary>
            /// NonSerialized, so a deserialized object starts out undisposed while its value holder
            /// is restored.
            /// </summary>
            [NonSerialized]
            private bool _disposed;

            [MyCategory(nameof(Resources.String55)),
                MyDisplayName(nameof(Resources.String61)),
                TypeConverter(typeof(ValueTypeConverter)),
                ExternalProperty(nameof(Value))]
            public ValueProperty Value
            {
                get
                {
                    return value;
                }
                set
                {
                    // The grid counts an edit only when the getter then returns the holder it handed: the title handler moves to it.
                    this.value.Event.ValueChanged -= Value_ValueChanged;
                    (this.value = value).Event.ValueChanged += Value_ValueChanged;
                    // Called directly so the title follows the new holder at once rather than on
                    // its next ValueChanged.
                    Value_ValueChanged(value, EventArgs.Empty);
                }
            }

            /// <summary>
            /// Under the ShouldSerialize convention of System.ComponentModel, returning false keeps
            /// designer serialization from persisting the value.
            /// </summary>
            private bool ShouldSerializeValue() { return false; }

            [MyCategory(nameof(Resources.String55)),
            MyDisplayName(nameof(Resources.String194)),
            TypeConverter(typeof(EnumTypeStandartValuesConverter)),
            ExternalProperty(nameof(ValueType)),
            NoMacro]
            public VariableType ValueType
            {
                get => ((PortConnection)element.Ports.GetChildAt(0)).TypeLine;

                set
                {
                    // The old type is announced before the port changes. OnVariableTypeChanged
                    // throws for an incompatible type before it changes anything, so the value is
                    // converted only after the port has accepted the new type.
                    OnPropertyVariableTypeChanging(nameof(ValueType), ValueType);
                    element.OnVariableTypeChanged(value);
                    this.value.ConvertToNewType(value);
                }
            }

            private bool ShouldSerializeValueType() { return false; }

            public PropertyElementConstant()
            { }

            internal PropertyElementConstant(Element element) : base(element, (string)null)
            {
                // The default is narrowed with Convert.ToInt32, so a default of 7L becomes int 7;
                // subscribing to the holder's events is left to AttachToEvents.
                value = new ValueProperty(Convert.ToInt32(ParentElement.DefaultValue), 0u, uint.MaxValue);
            }

            internal PropertyElementConstant(Element element, ElementConstantSnapshot elementSnapshot) : base(element, elementSnapshot.ElementSnapshot)
            {
                // The type comes from the snapshot's first port. The stored value is converted to
                // it before wrapping, the holder is converted again, and then the title handler is
                // attached.
                var type = elementSnapshot.ElementSnapshot.Ports.First().TypeLine;
                value = new ValueProperty(VariableValueConverter.Instance.ConvertTo(elementSnapshot.Value, type));
                value.ConvertToNewType(type);
                AttachToValueEvents();
            }

            /// <summary>
            /// Reads the current holder rather than the sender; the shown text follows through
            /// ElementConstant's OnTitleChanged.
            /// </summary>
            private void Value_ValueChanged(object source, EventArgs args)
            {
                ((ElementConstant)ParentElement).Title = Value.Value.ToString();
            }

            public override void AttachToEvents()
            {
                base.AttachToEvents();
                AttachToValueEvents();
            }

            public override void DetachFromEvents()
            {
                base.DetachFromEvents();
                Value.Event.ValueChanged -= Value_ValueChanged;
            }

            public override object Clone()
            {
                // The holder is cloned as well, so edits made on the copy don't reach the
                // original's value.
                PropertyElementConstant result = base.Clone() as PropertyElementConstant;
                result.value = value.Clone() as ValueProperty;
                return result;
            }

            private void Dispose(bool disposing)
            {
                // The flag turns repeated Dispose calls into no-ops; only the disposing path
                // detaches the handlers.
                if (!_disposed)
                {
                    if (disposing)
                        DetachFromEvents();

                    _disposed = true;
                }
            }


            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }


            private void AttachToValueEvents()
            {
                Value.Event.ValueChanged += Value_ValueChanged;
            }
        }

        #region IResizeElement

        NInteractionStyle IResizeElement.InteractionStyle
        {
            get { return InteractionStyle; }
            set { InteractionStyle = value; }
        }
        #endregion

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            yield break;
        }

        public override void OnVariableTypeChanged(VariableType variableType)
        {
            var port = (PortConnection)Ports.GetChildAt(0);

            // The check runs first, so a rejected type leaves the port, the base state and the
            // block type untouched. For bool the block becomes FB.RS and for every other type
            // FB.Constant; BuildToProgram then follows that choice.
            if (!port.IsTypeCompatible(variableType))
                throw new InvalidOperationException(Resources.String198);

            base.OnVariableTypeChanged(variableType);
            port.TypeLine = variableType;
            TypeFB = variableType == VariableType.@bool ? FB.RS : FB.Constant;
        }


        /// <summary>
        /// Describes a block with no inputs and one unnamed output of the given type, int unless
        /// another type is passed.
        /// </summary>
        static SimpleFunctionsDirector CreateDirector(VariableType outputVariableType = VariableType.@int)
            => new SimpleFunctionsDirector(ElementBuilder.Instance, Array.Empty<ElementBuilders.InputDescription>(),
                new Tuple<string, VariableType>(string.Empty, outputVariableType), false);
    }
}
