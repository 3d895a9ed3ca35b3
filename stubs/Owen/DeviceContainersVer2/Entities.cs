// Stand-in for the maker's framework: the sections of a container's description (Owen.DeviceContainersVer2.Entities).
using System.ComponentModel;
using System.Globalization;
using Owen.DeviceContainersVer2.Services;
using Owen.DeviceContainersVer2.ValueObjects;

namespace Owen.DeviceContainersVer2.Entities
{
    /// <summary>A DESCRIPTOR item: how one parameter is described (id, names, limits, default, register, mapping).</summary>
    public class DescriptorSection
    {
        private const string IdProperty = "M0x0d";
        private const string DefaultProperty = "DEFAULT";
        private const string MinimumProperty = "MIN";
        private const string MaximumProperty = "MAX";
        private const string RegisterProperty = "MODBUS";
        private const string AttributesProperty = "ATTRIBUTES";
        private const string MappingProperty = "MAPPING";
        private const string StringsProperty = "STRINGS";
        private const string DisplayNamePrefix = "M";

        private readonly IGetCurrentLanguage _currentLanguage;

        public DescriptorSection(DescriptionItem descriptorNode, IGetCurrentLanguage currentLanguage = null)
        {
            DescriptorNode = descriptorNode ?? throw new ArgumentNullException(nameof(descriptorNode));
            _currentLanguage = currentLanguage ?? CurrentLanguageService.Instance;
        }

        public DescriptionItem DescriptorNode { get; }

        public string Name => DescriptorNode.OpeningAttributes;

        public int GetUniqueId() => (int)ParseNumber(DescriptorNode.GetPropertyValue(IdProperty));

        public string GetDefaultValue() => DescriptorNode.GetPropertyValue(DefaultProperty);

        public void SetDefaultValue(string value) => DescriptorNode.SetPropertyValue(DefaultProperty, value);

        public string GetMinimumValue() => DescriptorNode.GetPropertyValue(MinimumProperty);

        public void SetMinimumValue(string value) => DescriptorNode.SetPropertyValue(MinimumProperty, value);

        public string GetMaximumValue() => DescriptorNode.GetPropertyValue(MaximumProperty);

        public void SetMaximumValue(string value) => DescriptorNode.SetPropertyValue(MaximumProperty, value);

        public string GetModbusRegister() => DescriptorNode.GetPropertyValue(RegisterProperty);

        public void SetModbusRegister(string value) => DescriptorNode.SetPropertyValue(RegisterProperty, value);

        public CustomAttributes GetCustomAttributes() => CustomAttributes.Parse(DescriptorNode.GetPropertyValue(AttributesProperty));

        public void SetCustomAttributes(CustomAttributes attributes) => DescriptorNode.SetPropertyValue(AttributesProperty, attributes.ToString());

        public string GetMappingMode() => DescriptorNode.GetPropertyValue(MappingProperty);

        public void SetMappingMode(string value) => DescriptorNode.SetPropertyValue(MappingProperty, value);

        public string GetStringsLineNumber() => DescriptorNode.GetPropertyValue(StringsProperty);

        public void SetStringsLineNumber(string lineNumber) => DescriptorNode.SetPropertyValue(StringsProperty, lineNumber);

        /// <summary>Name of the parameter in the current language, or in any language the descriptor has.</summary>
        public string GetCurrentCultureDisplayName() =>
            DescriptorNode.GetPropertyValue(DisplayNamePrefix + _currentLanguage.GetCurrentLanguageValue())
            ?? DescriptorNode.PropertyNames.Where(IsDisplayNameProperty).Select(DescriptorNode.GetPropertyValue).FirstOrDefault();

        public void SetCurrentCultureDisplayName(string displayName) =>
            DescriptorNode.SetPropertyValue(DisplayNamePrefix + _currentLanguage.GetCurrentLanguageValue(), displayName);

        /// <summary>A name is kept under M and the two letters of its language (MRU, MEN, ...), apart from the M0x.. properties.</summary>
        private static bool IsDisplayNameProperty(string name) =>
            name.Length == DisplayNamePrefix.Length + 2 && name.StartsWith(DisplayNamePrefix, StringComparison.Ordinal) && name.Skip(1).All(char.IsLetter);

        internal static long ParseNumber(string text)
        {
            if (string.IsNullOrEmpty(text)) return -1;
            text = text.Trim();
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }

        public override string ToString() => Name;
    }

    /// <summary>A PROPERTY item: the type and the access of a parameter's value.</summary>
    public class PropertySection
    {
        private const string TypeProperty = "TYPE";
        private const string SizeProperty = "SIZE";
        private const string ReadProperty = "READ";
        private const string WriteProperty = "WRITE";
        private const string InputProperty = "INPUT";
        private const string FullValueProperty = "FULL_VALUE";

        public PropertySection(DescriptionItem propertyNode)
        {
            PropertyNode = propertyNode ?? throw new ArgumentNullException(nameof(propertyNode));
        }

        public DescriptionItem PropertyNode { get; }

        public string Name => PropertyNode.OpeningAttributes;

        public static bool IsInputParameter(DescriptionItem propertyNode) =>
            string.Equals(propertyNode?.GetPropertyValue(InputProperty), "YES", StringComparison.OrdinalIgnoreCase);

        public static string GetParameterType(DescriptionItem propertyNode) => propertyNode.GetPropertyValue(TypeProperty);

        public static string GetParameterTypeSize(DescriptionItem propertyNode) => propertyNode.GetPropertyValue(SizeProperty);

        public string GetParameterType() => GetParameterType(PropertyNode);

        public string GetParameterTypeSize() => GetParameterTypeSize(PropertyNode);

        public bool CanRead() => PropertyNode.GetPropertyValue(ReadProperty)?.Contains("YES") ?? false;

        public bool CanWrite() => PropertyNode.GetPropertyValue(WriteProperty)?.Contains("YES") ?? false;

        public PropertySection SetFullValue(string value)
        {
            PropertyNode.SetPropertyValue(FullValueProperty, value);
            return this;
        }
    }

    /// <summary>Where the parameters of a container's instances lie: the first instance's register and the step from one to the next.</summary>
    public class AutoParamSettings
    {
        public AutoParamSettings(int startModbusRegister, int expOffset)
        {
            StartModbusRegister = startModbusRegister;
            ExpOffset = expOffset;
        }

        public int StartModbusRegister { get; }

        public int ExpOffset { get; }

        /// <summary>Reads the START_MODBUS_REGISTER and EXP_OFFSET properties of a container's AUTOPARAM item.</summary>
        public static AutoParamSettings FromAutoParamDescriptionItem(DescriptionItem node) =>
            node == null
                ? null
                : new AutoParamSettings((int)DescriptorSection.ParseNumber(node.GetPropertyValue("START_MODBUS_REGISTER") ?? "0"),
                    (int)DescriptorSection.ParseNumber(node.GetPropertyValue("EXP_OFFSET") ?? "0"));
    }

    /// <summary>
    /// A parameter of a container as a catalog lists it: its descriptor (id, name, register, strings) joined with the
    /// PROPERTY item that gives its type and size.
    /// </summary>
    public class Parameter
    {
        private readonly DescriptorSection _descriptor;
        private readonly int? _register;

        internal Parameter(DescriptorSection descriptor, string typeName, int size, int? register, object value)
        {
            _descriptor = descriptor;
            _register = register;
            TypeName = typeName;
            Size = size;
            Value = value;
            var mapping = Enum.GetNames(typeof(MappingTypeEnum))
                .FirstOrDefault(item => string.Equals(item, descriptor.GetMappingMode()?.Trim(), StringComparison.OrdinalIgnoreCase));
            var mappingType = mapping == null ? MappingTypeEnum.Default : (MappingTypeEnum)Enum.Parse(typeof(MappingTypeEnum), mapping);
            ValueType = new DataType(GetValueType(typeName, size), mappingType);
            DisplayType = typeName switch
            {
                "ENUM" => new DataType(typeof(EnumValuePointer), mappingType),
                "DATETIME" => new DataType(typeof(DateTime), mappingType),
                _ => ValueType,
            };
        }

        public int UniqueId => _descriptor.GetUniqueId();

        public string DisplayName => _descriptor.GetCurrentCultureDisplayName();

        /// <summary>TYPE of the PROPERTY item: UNSIGNED, SIGNED, ENUM (size in bits), FLOAT, DATETIME or STRING.</summary>
        public string TypeName { get; }

        /// <summary>SIZE of the PROPERTY item: bytes, or bits for ENUM.</summary>
        public int Size { get; }

        /// <summary>The type the device stores the value in.</summary>
        public DataType ValueType { get; }

        /// <summary>The type the value is shown as: a pointer into the strings for ENUM, a date for DATETIME, else the stored type.</summary>
        public DataType DisplayType { get; }

        /// <summary>The default value of the descriptor, as the catalog's converter made it.</summary>
        public object Value { get; }

        /// <summary>The line of the container's strings the parameter's texts start at; -1 when it has none.</summary>
        public int StringNumber => string.IsNullOrEmpty(_descriptor.GetStringsLineNumber()) ? -1 : (int)DescriptorSection.ParseNumber(_descriptor.GetStringsLineNumber());

        /// <summary>The register of the parameter in this instance of the container, 0x-prefixed; null when the descriptor has none.</summary>
        public string GetModbusRegister() => _register == null ? null : $"0x{_register.Value:X}";

        /// <summary>The size of the value in bytes.</summary>
        public int GetTypeSize() => TypeName == "ENUM" ? (Size + 7) / 8 : TypeName is "DATETIME" or "FLOAT" ? 4 : Size;

        public override string ToString() => DisplayName;

        private static Type GetValueType(string typeName, int size) => typeName switch
        {
            "UNSIGNED" => size == 1 ? typeof(byte) : size == 2 ? typeof(ushort) : typeof(uint),
            "SIGNED" => size == 1 ? typeof(sbyte) : size == 2 ? typeof(short) : typeof(int),
            "ENUM" => size <= 8 ? typeof(byte) : size <= 16 ? typeof(ushort) : typeof(uint),
            "FLOAT" => typeof(float),
            "DATETIME" => typeof(uint),
            "STRING" => typeof(string),
            _ => throw new NotSupportedException(typeName),
        };
    }

    /// <summary>A catalog (NODE_KAT item) of a container: the parameters of its NODE items and its nested catalogs.</summary>
    public class ParametersCatalog
    {
        private readonly List<Parameter> _parameters;
        private readonly List<ParametersCatalog> _nestedCatalogs;

        internal ParametersCatalog(string displayName, IEnumerable<Parameter> parameters, IEnumerable<ParametersCatalog> nestedCatalogs)
        {
            DisplayName = displayName;
            _parameters = parameters.ToList();
            _nestedCatalogs = nestedCatalogs.ToList();
        }

        public string DisplayName { get; }

        public IEnumerable<Parameter> GetParameters() => _parameters;

        public IEnumerable<ParametersCatalog> GetNestedCatalogs() => _nestedCatalogs;

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// Builds the catalogs of a container from its NODE_KAT items: each NODE names the DESCRIPTOR and the PROPERTY item of a
    /// parameter; registers are moved by the instance's place among the container's instances.
    /// </summary>
    public class ParametersCatalogFactory
    {
        private readonly List<DescriptionItem> _properties;
        private readonly List<DescriptionItem> _descriptors;
        private readonly int _instanceNumber;
        private readonly IGetCurrentLanguage _currentLanguage;

        /// <param name="properties">The PROPERTY items of the container.</param>
        /// <param name="descriptors">The DESCRIPTOR items of the container.</param>
        /// <param name="additionalDescriptors">DESCRIPTOR items from elsewhere that the catalogs may name too.</param>
        /// <param name="instanceNumber">The place of the container's instance, from 0.</param>
        /// <param name="currentLanguage">The language names are shown in; the program's when null.</param>
        public ParametersCatalogFactory(IEnumerable<DescriptionItem> properties, IEnumerable<DescriptionItem> descriptors,
            IEnumerable<DescriptionItem> additionalDescriptors, int instanceNumber, IGetCurrentLanguage currentLanguage)
        {
            _properties = properties.GetItemWithChildren().GetNodes("PROPERTY").ToList();
            _descriptors = descriptors.Concat(additionalDescriptors).GetItemWithChildren().GetNodes("DESCRIPTOR").ToList();
            _instanceNumber = instanceNumber;
            _currentLanguage = currentLanguage;
        }

        /// <summary>One catalog for each NODE_KAT item; the default values are made with <paramref name="valueConverter"/>.</summary>
        public IEnumerable<ParametersCatalog> CreateCatalogWithParameters(IEnumerable<DescriptionItem> nodeCatalogs, TypeConverter valueConverter,
            AutoParamSettings autoParamSettings) =>
            nodeCatalogs.Select(item => CreateCatalog(item, valueConverter, autoParamSettings)).ToList();

        private ParametersCatalog CreateCatalog(DescriptionItem catalog, TypeConverter valueConverter, AutoParamSettings autoParamSettings)
        {
            var parameters = catalog.Children.GetNodes("NODE")
                .Select(node => CreateParameter(node, valueConverter, autoParamSettings))
                .Where(item => item != null);
            var nested = catalog.Children.GetNodes("NODE_KAT").Select(item => CreateCatalog(item, valueConverter, autoParamSettings));
            var name = FindDescriptor(catalog.GetPropertyValue("DESCRIPTOR"))?.GetCurrentCultureDisplayName() ?? catalog.OpeningAttributes;
            return new ParametersCatalog(name, parameters, nested);
        }

        private Parameter CreateParameter(DescriptionItem node, TypeConverter valueConverter, AutoParamSettings autoParamSettings)
        {
            var descriptor = FindDescriptor(node.GetPropertyValue("DESCRIPTOR"));
            var property = _properties.FirstOrDefault(item => string.Equals(item.OpeningAttributes, node.GetPropertyValue("PROPERTY"), StringComparison.Ordinal));
            if (descriptor == null || property == null)
            {
                return null;
            }

            var register = descriptor.GetModbusRegister();
            int? address = string.IsNullOrEmpty(register)
                ? null
                : (int)DescriptorSection.ParseNumber(register) + autoParamSettings.StartModbusRegister + autoParamSettings.ExpOffset * _instanceNumber;
            var defaultValue = descriptor.GetDefaultValue();
            return new Parameter(descriptor, PropertySection.GetParameterType(property)?.ToUpperInvariant(),
                (int)DescriptorSection.ParseNumber(PropertySection.GetParameterTypeSize(property)), address,
                defaultValue == null ? null : valueConverter.ConvertFrom(defaultValue));
        }

        private DescriptorSection FindDescriptor(string name)
        {
            var node = _descriptors.FirstOrDefault(item => string.Equals(item.OpeningAttributes, name, StringComparison.Ordinal));
            return node == null ? null : new DescriptorSection(node, _currentLanguage);
        }
    }
}
