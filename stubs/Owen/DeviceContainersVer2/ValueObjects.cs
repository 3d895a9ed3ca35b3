// Stand-in for the maker's framework: the value objects of containers of parameters (Owen.DeviceContainersVer2.ValueObjects).
namespace Owen.DeviceContainersVer2.ValueObjects
{
    /// <summary>How a parameter's value is shown and written.</summary>
    public enum MappingTypeEnum
    {
        Default,
        None,
        Absolute,
        Hex,
        Hexadecimal,
        SignHex,
        Decimal,
        DecHighByte,
        Unsigned,
        Fraction,
        Binary,
        BitMask,
        Bitmask,
        Enum,
        Enumeration,
        ItemsSource,
        Description,
        String,
        IpAddress,
        Left,
        Right,
        Top,
        NotMapped,
        ЗаписьСмен,
    }

    /// <summary>A type a container parameter is stored or shown as, with the mapping that formats it.</summary>
    public sealed class DataType
    {
        public DataType(Type type, MappingTypeEnum mappingType)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            MappingType = mappingType;
        }

        public Type Type { get; }

        public MappingTypeEnum MappingType { get; }

        public override string ToString() => $"{Type.Name} ({MappingType})";
    }

    /// <summary>Attributes of a parameter, written as names joined by '|'.</summary>
    [Serializable]
    public sealed class CustomAttributes : IEquatable<CustomAttributes>
    {
        public static readonly CustomAttributes None = new(0);
        public static readonly CustomAttributes Invisible = new(1);
        public static readonly CustomAttributes Archivable = new(2);
        public static readonly CustomAttributes ReadOnlyByNetwork = new(8);

        private static readonly (string Name, CustomAttributes Value)[] Names =
        {
            ("INVISIBLE", Invisible), ("ARCHIVABLE", Archivable), ("JOIN", new(4)), ("READONLY_BY_NETWORK", ReadOnlyByNetwork),
        };

        private readonly int _flags;

        private CustomAttributes(int flags)
        {
            _flags = flags;
        }

        public static CustomAttributes Parse(string text)
        {
            var result = None;
            foreach (var part in (text ?? string.Empty).Split('|').Select(item => item.Trim()))
            {
                var found = Names.FirstOrDefault(item => string.Equals(item.Name, part, StringComparison.OrdinalIgnoreCase));
                if (found.Value != null) result = result.Or(found.Value);
            }

            return result;
        }

        public bool Contains(CustomAttributes attributes) => (_flags & attributes._flags) == attributes._flags;

        public CustomAttributes Or(CustomAttributes attributes) => new(_flags | attributes._flags);

        /// <summary>All the given attributes together; <see cref="None"/> for none.</summary>
        public static CustomAttributes Join(IEnumerable<CustomAttributes> attributes) => attributes.Aggregate(None, (result, item) => result.Or(item));

        public bool Equals(CustomAttributes other) => other != null && _flags == other._flags;

        public override bool Equals(object obj) => Equals(obj as CustomAttributes);

        public override int GetHashCode() => _flags;

        public override string ToString() => string.Join("|", Names.Where(item => Contains(item.Value) && item.Value._flags != 0).Select(item => item.Name));
    }

    /// <summary>A point of a link: a node of a container (by index, maybe with a value), or the program's storage.</summary>
    [Serializable]
    public sealed class LinkPoint : IEquatable<LinkPoint>
    {
        private const string StorageName = "STORAGE";

        private LinkPoint(string containerName, int nodeIndex, string value)
        {
            ContainerName = containerName;
            NodeIndex = nodeIndex;
            Value = value;
        }

        public string ContainerName { get; }

        public int NodeIndex { get; }

        public string Value { get; }

        public bool IsStorageParameter => ContainerName == null;

        public static LinkPoint AsContainerNodeWithIndex(string containerName, int nodeIndex) =>
            new(containerName ?? throw new ArgumentNullException(nameof(containerName)), nodeIndex, null);

        public static LinkPoint AsContainerNodeWithValueAndIndex(string containerName, int nodeIndex, string value) =>
            new(containerName ?? throw new ArgumentNullException(nameof(containerName)), nodeIndex, value);

        public static LinkPoint AsStorageParameter() => new(null, -1, null);

        /// <summary>The point as a link writes it: <c>container[index]</c>, <c>container[index]=value</c> or STORAGE.</summary>
        public string ToPath(IGenerateVariableNameService names)
        {
            if (IsStorageParameter) return StorageName;
            var name = names?.GetVariableNameByContainerName(ContainerName) ?? ContainerName;
            return Value == null ? $"{name}[{NodeIndex}]" : $"{name}[{NodeIndex}]={Value}";
        }

        /// <summary>Reads a point written by <see cref="ToPath"/>; the container stands under its variable name.</summary>
        public static LinkPoint Parse(string path)
        {
            if (string.IsNullOrEmpty(path) || path == StorageName) return AsStorageParameter();
            var open = path.IndexOf('[');
            var close = path.IndexOf(']');
            var name = path.Substring(0, open);
            var index = int.Parse(path.Substring(open + 1, close - open - 1));
            var equals = path.IndexOf('=', close);
            return new LinkPoint(name, index, equals < 0 ? null : path.Substring(equals + 1));
        }

        public bool Equals(LinkPoint other) =>
            other != null && ContainerName == other.ContainerName && NodeIndex == other.NodeIndex && Value == other.Value;

        public override bool Equals(object obj) => Equals(obj as LinkPoint);

        public override int GetHashCode() => (ContainerName ?? string.Empty).GetHashCode() ^ NodeIndex;

        public override string ToString() => ToPath(null);
    }

    /// <summary>What a link sets at its destination: a property (by name) to a value; DEFAULT sets the node's default value.</summary>
    [Serializable]
    public sealed class Modifier : IEquatable<Modifier>
    {
        public const string DefaultValueName = "DEFAULT";

        public Modifier(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }

        public bool IsDefaultValue() => string.Equals(Name, DefaultValueName, StringComparison.Ordinal);

        public bool Equals(Modifier other) => other != null && Name == other.Name && Value == other.Value;

        public override bool Equals(object obj) => Equals(obj as Modifier);

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ (Value ?? string.Empty).GetHashCode();

        public override string ToString() => $"{Name}={Value}";
    }

    /// <summary>A changed value of a property of a container parameter.</summary>
    [Serializable]
    public sealed class DescriptionNodeValue : IEquatable<DescriptionNodeValue>
    {
        public DescriptionNodeValue(int parameterId, string propertyName, string value)
            : this(parameterId, propertyName, value, null)
        {
        }

        public DescriptionNodeValue(DescriptionNodeValueSnapshot snapshot)
            : this(snapshot.ParameterId, snapshot.PropertyName, snapshot.Value, snapshot.Name)
        {
        }

        private DescriptionNodeValue(int parameterId, string propertyName, string value, string name)
        {
            ParameterId = parameterId;
            PropertyName = propertyName ?? throw new ArgumentNullException(nameof(propertyName));
            Value = value;
            Name = name;
        }

        public int ParameterId { get; }

        public string PropertyName { get; }

        public string Value { get; }

        public string Name { get; }

        public DescriptionNodeValueSnapshot CreateSnapshot() => new(Value, PropertyName, ParameterId, Name);

        public bool Equals(DescriptionNodeValue other) =>
            other != null && ParameterId == other.ParameterId && PropertyName == other.PropertyName && Value == other.Value;

        public override bool Equals(object obj) => Equals(obj as DescriptionNodeValue);

        public override int GetHashCode() => ParameterId ^ PropertyName.GetHashCode() ^ (Value ?? string.Empty).GetHashCode();

        public override string ToString() => $"{ParameterId}.{PropertyName}={Value}";
    }

    /// <summary>Saved state of a <see cref="DescriptionNodeValue"/>.</summary>
    [Serializable]
    public sealed class DescriptionNodeValueSnapshot
    {
        public DescriptionNodeValueSnapshot(string value, string propertyName, int parameterId, string name)
        {
            Value = value;
            PropertyName = propertyName;
            ParameterId = parameterId;
            Name = name;
        }

        public string Value { get; }

        public string PropertyName { get; }

        public int ParameterId { get; }

        public string Name { get; }
    }
}

namespace Owen.DeviceContainersVer2.ValueObjects
{
    /// <summary>A value of an enumerated parameter: its index among the values, and the line of the strings table where the names of the values start.</summary>
    public readonly struct EnumValuePointer : IEquatable<EnumValuePointer>
    {
        /// <summary>No value: what a name that the table lacks points to.</summary>
        public static readonly EnumValuePointer Empty = new(-1, -1);

        public EnumValuePointer(int valueIndex, int firstStringIndex)
        {
            ValueIndex = valueIndex;
            FirstStringIndex = firstStringIndex;
        }

        public int ValueIndex { get; }

        public int FirstStringIndex { get; }

        /// <summary>The line of the strings table that names this value.</summary>
        public int StringIndex => FirstStringIndex + ValueIndex;

        public bool Equals(EnumValuePointer other) => ValueIndex == other.ValueIndex && FirstStringIndex == other.FirstStringIndex;

        public override bool Equals(object obj) => obj is EnumValuePointer other && Equals(other);

        public override int GetHashCode() => ValueIndex * 397 ^ FirstStringIndex;

        public static bool operator ==(EnumValuePointer left, EnumValuePointer right) => left.Equals(right);

        public static bool operator !=(EnumValuePointer left, EnumValuePointer right) => !left.Equals(right);
    }

    /// <summary>Names the values of enumerated parameters from the device's strings table.</summary>
    public interface IEnumValueProvider
    {
        string GetString(EnumValuePointer pointer);

        /// <summary>The value named by the text among the given number of values, or <see cref="EnumValuePointer.Empty"/>.</summary>
        EnumValuePointer GetEnumValuePointer(string text, int firstStringIndex, int valuesCount);

        /// <summary>The names of the values from the first pointer to the last, both included.</summary>
        IEnumerable<string> GetStringRange(EnumValuePointer first, EnumValuePointer last);
    }

    /// <summary>Names enumerated values by their lines in a strings table held in memory.</summary>
    public class EnumValueProvider : IEnumValueProvider
    {
        private readonly IReadOnlyList<string> _strings;

        public EnumValueProvider(IEnumerable<string> strings)
        {
            _strings = strings?.ToList() ?? new List<string>();
        }

        /// <summary>The value's name; its number when the table has no such line.</summary>
        public string GetString(EnumValuePointer pointer) =>
            pointer.StringIndex >= 0 && pointer.StringIndex < _strings.Count ? _strings[pointer.StringIndex] : pointer.ValueIndex.ToString();

        public EnumValuePointer GetEnumValuePointer(string text, int firstStringIndex, int valuesCount)
        {
            for (var index = 0; index < valuesCount && firstStringIndex + index < _strings.Count; index++)
            {
                if (firstStringIndex + index >= 0 && string.Equals(_strings[firstStringIndex + index], text, StringComparison.Ordinal))
                {
                    return new EnumValuePointer(index, firstStringIndex);
                }
            }
            return EnumValuePointer.Empty;
        }

        public IEnumerable<string> GetStringRange(EnumValuePointer first, EnumValuePointer last)
        {
            for (var index = first.ValueIndex; index <= last.ValueIndex; index++)
            {
                yield return GetString(new EnumValuePointer(index, first.FirstStringIndex));
            }
        }
    }
}
