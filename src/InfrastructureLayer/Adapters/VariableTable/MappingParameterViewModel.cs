/*
 * Adapts one mapping parameter of a variable for editing in a property grid. Each setter stores
 * the new value in its ValueWithDefault field, forwards it with VariableUId to the
 * IMappingParameterComponent and raises PropertyChanged. RefreshByMappingType and
 * RefreshByEnumValues reassign bounds and enum values through those same setters, so each refresh
 * also reaches the component. The ICustomTypeDescriptor members hide properties whose
 * DependentBrowsable condition fails and wrap the rest so DependentReadOnly decides their
 * read-only state. The ShouldSerialize methods compare each field with the value it was created
 * with.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    /// <summary>
    /// Класс MappingParameterViewModel.
    /// </summary>
    public sealed class MappingParameterViewModel: BaseViewModelWithDataAnnotation, IRefreshMappingParameterViewModel, ICustomTypeDescriptor
    {
        /// <summary>
        /// Each ValueWithDefault field keeps the current value beside the value it was created
        /// with. Setters replace the field through ChangeValue, and the ShouldSerialize methods
        /// compare the two values.
        /// </summary>
        ValueWithDefault<string> _name;

        ValueWithDefault<string> _minimum;

        ValueWithDefault<string> _maximum;

        ValueWithDefault<Visibility> _visible;

        ValueWithDefault<Editable> _editableByNetwork;

        ValueWithDefault<bool> _archivable;

        ValueWithDefault<MappingType> _mappingType;

        ValueWithDefault<string> _path;

        /// <summary>
        /// Held as a plain list rather than a ValueWithDefault, so there is no default to compare
        /// it against.
        /// </summary>
        List<(ushort key, string value)> _enumValues;

        readonly IMappingParameterComponent _component;

        /// <summary>
        /// A single formatter per view model, passed to the component whenever bounds, mapping type
        /// or enum values change.
        /// </summary>
        readonly VariableTypeFormatter _formatter;

        [Browsable(false)]
        public Guid VariableUId { get; }

        [Browsable(false)]
        public MappingType[] SupportedMappingTypes { get; set; }

        [Browsable(false)]
        public string[] Paths { get; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_ParameterName))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterNameDescription))]
        [System.ComponentModel.DataAnnotations.Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.StringValueContainsSpace))]
        [System.ComponentModel.DataAnnotations.StringLength(256, MinimumLength = 1, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.VariableTable_NameLengthRange))]
        [InfrastructureLayer.Adapters.VariablesTable.MappingParameterNameValidator()]
        public string Name
        {
            get => _name.Value;
            set
            {
                // A name that fails the data-annotation checks is still stored and shown, but only
                // a valid name reaches the component, so the grid and the component can differ
                // until the name is corrected.
                if (Validate(value, nameof(Name)))
                {
                    _component.ChangeName(value, VariableUId);
                }
                _name = _name.ChangeValue(value);
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_MinimumValue))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterMinimumDescription))]
        [DependentReadOnly(NameProperty = nameof(MappingType), Value = MappingType.Enum)]
        public string Minimum
        {
            get => _minimum.Value;
            set
            {
                // The field changes before the component is called, so the grid keeps the typed
                // text even when the component throws. An ApplicationException is handled by the
                // chain below, and PropertyChanged fires either way.
                CatchExceptions(() =>
                    {
                        _minimum = _minimum.ChangeValue(value);
                        _component.ChangeMinimum(value, VariableUId, _formatter);
                    }, nameof(Minimum))
                    .HandleException<ApplicationException>()
                    .HandleUnhandledException();
                OnPropertyChanged(nameof(Minimum));
            }
        }

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_MaximumValue))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterMaximumDescription))]
        [DependentReadOnly(NameProperty = nameof(MappingType), Value = MappingType.Enum)]
        public string Maximum
        {
            get => _maximum.Value;
            set
            {
                // Same order and exception handling as Minimum.
                CatchExceptions(() =>
                    {
                        _maximum = _maximum.ChangeValue(value);
                        _component.ChangeMaximum(value, VariableUId, _formatter);
                    }, nameof(Maximum))
                    .HandleException<ApplicationException>()
                    .HandleUnhandledException();
                OnPropertyChanged(nameof(Maximum));
            }
        }

        /// <summary>
        /// Gets or sets the visible.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_Visibility))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterVisibleDescription))]
        [TypeConverter(typeof(EnumTypeConverter))]
        public Visibility Visible
        {
            get => _visible.Value;
            set
            {
                // Visibility, EditableByNetwork and Archivable have no validation: the field
                // updates first, then the component is told.
                _visible = _visible.ChangeValue(value);
                _component.ChangeVisible(value, VariableUId);
                OnPropertyChanged(nameof(Visible));
            }
        }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_MappingParameterPath))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterPathDescription))]
        [System.ComponentModel.DataAnnotations.StringLength(256, MinimumLength = 0, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = nameof(Resources.VariableTable_ParameterPathLength))]
        [MappingParameterPathValidator]
        public string Path
        {
            get => _path.Value;
            set
            {
                var newValue = value;
                if (Validate(value, nameof(Path)))
                {
                    // When the value is valid, the stored path is the one the component returns,
                    // which may differ from the typed text. An invalid path is stored as typed and
                    // is not sent.
                    newValue = _component.ChangePath(value, VariableUId);
                }
                _path = _path.ChangeValue(newValue);
                OnPropertyChanged(nameof(Path));
            }
        }

        /// <summary>
        /// Gets or sets the mapping type.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_MappingType))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterMappingTypeDescription))]
        [TypeConverter(typeof(MappingTypeEnumConverter))]
        [RefreshProperties(RefreshProperties.All)]
        public MappingType MappingType
        {
            get => _mappingType.Value;
            set
            {
                // The requested type is translated to MappingTypeEnum and handed to the component
                // with the current enum values, the formatter and this view model; the type it
                // returns is translated back. That result, not the requested value, becomes the
                // new type.
                var newValue = MappingParameterTranslator.From(_component.ChangeMappingType(MappingParameterTranslator.To(value), VariableUId, EnumValues, _formatter, this));
                // When the component leaves the type unchanged, nothing is stored or raised.
                // RefreshProperties.All on this property still makes the grid re-query every
                // property, which re-evaluates the conditions that name MappingType.
                if (newValue == _mappingType.Value)
                {
                    return;
                }
                _mappingType = _mappingType.ChangeValue(newValue);
                OnPropertyChanged(nameof(MappingType));
            }
        }

        /// <summary>
        /// Gets or sets the enum values.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_EnumValues))]
        [MyDescription(nameof(Resources.VariableTable_EnumValuesDescription))]
        [TypeConverter(typeof(MappingParameterListStringConverter))]
        [RefreshProperties(RefreshProperties.All)]
        [DependentBrowsable(NameProperty = nameof(MappingType), Value = MappingType.Enum)]
        public List<(ushort Key, string Value)> EnumValues
        {
            get => _enumValues;
            set
            {
                // The list is kept as given, not copied, and the component receives that same
                // reference together with this view model.
                _enumValues = value;
                _component.ChangeEnumValues(value, VariableUId, _formatter, this);
                OnPropertyChanged(nameof(EnumValues));
            }
        }

        /// <summary>
        /// Gets or sets the editable by network.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_EditableByNetwork))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterEditableDescription))]
        [TypeConverter(typeof(EnumTypeConverter))]
        public Editable EditableByNetwork
        {
            get => _editableByNetwork.Value;
            set
            {
                _editableByNetwork = _editableByNetwork.ChangeValue(value);
                _component.ChangeEditableByNetwork(value, VariableUId);
                OnPropertyChanged(nameof(EditableByNetwork));
            }
        }

        /// <summary>
        /// Gets or sets the archivable.
        /// </summary>
        [MyDisplayName(nameof(Resources.VariableTable_Archivable))]
        [MyDescription(nameof(Resources.VariableTable_MappingParameterArchivableDescription))]
        [TypeConverter(typeof(BooleanTypeConverter))]
        public bool Archivable
        {
            get => _archivable.Value;
            set
            {
                _archivable = _archivable.ChangeValue(value);
                _component.ChangeArchivable(value, VariableUId);
                OnPropertyChanged(nameof(Archivable));
            }
        }

        /// <summary>
        /// Blank or whitespace bounds are skipped, so the current Minimum and Maximum stay, while
        /// the enum list is always replaced. Each assignment runs the public setter, so every value
        /// is also sent to the component.
        /// </summary>
        public void RefreshByMappingType(MappingType mappingType, string minimum, string maximum, List<(ushort, string)> enumValues)
        {
            if (!string.IsNullOrWhiteSpace(minimum))
            {
                Minimum = minimum;
            }

            if(!string.IsNullOrWhiteSpace(maximum))
            {
                Maximum = maximum;
            }
            EnumValues = enumValues;
        }

        /// <summary>
        /// Unlike RefreshByMappingType, this assigns both bounds even when they are blank.
        /// </summary>
        public void RefreshByEnumValues(string minimum, string maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        internal MappingParameterViewModel(ValueWithDefault<string> name, ValueWithDefault<string> minimum, ValueWithDefault<string> maximum,
            ValueWithDefault<Visibility> visible, ValueWithDefault<Editable> editableByNetwork, ValueWithDefault<bool> archivable,
            ValueWithDefault<MappingType> mappingType, ValueWithDefault<string> path, IMappingParameterComponent component, Guid variableUId,
            IEnumerable<MappingType> supportedMappingTypes, IEnumerable<string> paths, IEnumerable<(ushort key, string value)> enumValues, IServiceProvider? serviceProvider = null)
            :base(serviceProvider)
        {
            VariableUId = variableUId;
            _name = name ?? throw new ArgumentNullException(nameof(name));
            _minimum = minimum ?? throw new ArgumentNullException(nameof(minimum));
            _maximum = maximum ?? throw new ArgumentNullException(nameof(maximum));
            _visible = visible ?? throw new ArgumentNullException(nameof(visible));
            _editableByNetwork = editableByNetwork ?? throw new ArgumentNullException(nameof(editableByNetwork));
            _archivable = archivable ?? throw new ArgumentNullException(nameof(archivable));
            _mappingType = mappingType ?? throw new ArgumentNullException(nameof(mappingType));
            _path = path ?? throw new ArgumentNullException(nameof(path));
            _component = component;
            _formatter = new VariableTypeFormatter();
            SupportedMappingTypes = supportedMappingTypes.ToArray();
            Paths = paths?.ToArray() ?? throw new ArgumentNullException(nameof(path));
            // This comes last because the EnumValues setter already calls _component with
            // _formatter during construction, so both must be assigned before it.
            EnumValues = enumValues?.ToList() ?? throw new ArgumentNullException(nameof(enumValues));
        }

        /// <summary>
        /// Builds a placeholder with every field at its default,
        /// EmptyMappingParameterComponent.Instance, Guid.Empty and no supported types, paths or
        /// enum values, so the mapping type drop-down is empty.
        /// </summary>
        internal static MappingParameterViewModel AsEmpty(IServiceProvider serviceProvider)
        {
            return new MappingParameterViewModel(
                ValueWithDefault<string>.AsDefault(string.Empty),
                ValueWithDefault<string>.AsDefault(String.Empty),
                ValueWithDefault<string>.AsDefault(String.Empty),
                ValueWithDefault<Visibility>.AsDefault(Visibility.Yes),
                ValueWithDefault<Editable>.AsDefault(Editable.Yes),
                ValueWithDefault<bool>.AsDefault(false),
                ValueWithDefault<MappingType>.AsDefault(MappingType.Decimal),
                ValueWithDefault<string>.AsDefault(String.Empty),
                EmptyMappingParameterComponent.Instance, Guid.Empty,
                Array.Empty<MappingType>(), Enumerable.Empty<string>(),
                Enumerable.Empty<(ushort key, string value)>(), serviceProvider);
        }

        #region Инициализация Xml-сериализации

        /// <summary>
        /// TypeDescriptor finds the ShouldSerialize methods by name. A true result marks the value
        /// as changed from its default, which a property grid shows in bold; Name is never marked.
        /// </summary>
        private bool ShouldSerializeName()
        {
            return false;
        }

        private bool ShouldSerializeMinimum()
        {
            // Becomes true once the stored value differs from the one the field was created with,
            // for example a minimum created as "0" and then set to "10".
            return _minimum.IsNotEqualsDefault();
        }

        private bool ShouldSerializeMaximum()
        {
            return _maximum.IsNotEqualsDefault();
        }

        private bool ShouldSerializeVisible()
        {
            return _visible.IsNotEqualsDefault();
        }

        private bool ShouldSerializeEditableByNetwork()
        {
            return _editableByNetwork.IsNotEqualsDefault();
        }

        private bool ShouldSerializeArchivable()
        {
            return _archivable.IsNotEqualsDefault();
        }

        private bool ShouldSerializeMappingType()
        {
            return _mappingType.IsNotEqualsDefault();
        }

        #endregion

        #region ICustomTypeDescriptor

        /// <summary>
        /// Each member here forwards to TypeDescriptor with noCustomTypeDesc set to true. That
        /// reads the class's reflected metadata instead of calling back into this implementation
        /// and recursing.
        /// </summary>
        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public string? GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public string? GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter? GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor? GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor? GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object? GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[]? attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(Array.Empty<Attribute>());
        }

        public PropertyDescriptorCollection GetProperties(Attribute[]? attributes)
        {
            var result = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor item in TypeDescriptor.GetProperties(this, attributes, true))
            {
                // A property is listed only when every DependentBrowsable attribute on it matches
                // this instance. All over an empty sequence is true, so properties without the
                // attribute are always listed. EnumValues carries one such attribute, naming
                // MappingType and MappingType.Enum.
                if(item.Attributes.OfType<DependentBrowsableAttribute>().All(item => item.IsEquals(this)))
                {
                    // Each listed property is wrapped so its read-only state can depend on this
                    // instance's current values.
                    result.Add(new SimplePropertyDescriptor(item, this));
                }
            }
            return new PropertyDescriptorCollection(result.ToArray());
        }

        /// <summary>
        /// Every property descriptor is bound to this view model itself.
        /// </summary>
        public object? GetPropertyOwner(PropertyDescriptor? pd)
        {
            return this;
        }

        #endregion

        #region SimplePropertyDescriptor Вложенный класс

        /// <summary>
        /// Forwards value access and type information to the wrapped descriptor. The base(inner)
        /// call copies the wrapped descriptor's attributes, which IsReadOnly inspects together with
        /// the target instance.
        /// </summary>
        private sealed class SimplePropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor _inner;

            private readonly object _target;

            public SimplePropertyDescriptor(PropertyDescriptor inner, object target) : base(inner)
                => (_inner, _target) = (inner, target);

            public override bool CanResetValue(object component) => _inner.CanResetValue(component);

            public override object? GetValue(object? component) => _inner.GetValue(component);

            public override void ResetValue(object component) => _inner.ResetValue(component);

            public override void SetValue(object? component, object? value) => _inner.SetValue(component, value);

            public override bool ShouldSerializeValue(object component) => _inner.ShouldSerializeValue(component);

            public override Type ComponentType => _inner.ComponentType;

            /// <summary>
            /// A property is read-only only if it has at least one DependentReadOnly attribute and
            /// all of them match the target. DefaultIfEmpty(false) keeps properties without the
            /// attribute editable, because All over an empty sequence would otherwise be true.
            /// Minimum and Maximum each carry one attribute naming MappingType and
            /// MappingType.Enum.
            /// </summary>
            public override bool IsReadOnly => Attributes
                .OfType<DependentReadOnlyAttribute>()
                .Select(item => item.IsEquals(_target))
                .DefaultIfEmpty(false)
                .All(item => item);

            public override Type PropertyType => _inner.PropertyType;
        }

        #endregion
    }
}
