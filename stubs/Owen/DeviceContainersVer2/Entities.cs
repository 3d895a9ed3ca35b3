// Stand-in for the maker's framework: the sections of a container's description (Owen.DeviceContainersVer2.Entities).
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
        private const string DisplayNamePrefix = "NAME_";

        private readonly IGetCurrentLanguage _currentLanguage;

        public DescriptorSection(DescriptionItem descriptorNode, IGetCurrentLanguage currentLanguage)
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
            ?? DescriptorNode.PropertyNames.Where(item => item.StartsWith(DisplayNamePrefix, StringComparison.Ordinal)).Select(DescriptorNode.GetPropertyValue).FirstOrDefault();

        public void SetCurrentCultureDisplayName(string displayName) =>
            DescriptorNode.SetPropertyValue(DisplayNamePrefix + _currentLanguage.GetCurrentLanguageValue(), displayName);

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
}
