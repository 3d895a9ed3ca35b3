// Stand-in for the maker's framework: the item trees that describe a device's containers of parameters (Owen.DeviceContainersVer2).
using System.IO;
using System.Text;
using Owen.DeviceContainersVer2.ValueObjects;

namespace Owen.DeviceContainersVer2
{
    /// <summary>
    /// One item of a container's description: a tag (DESCRIPTOR, PROPERTY, NODE, ...), the attributes written after it,
    /// named property values, and child items.
    /// </summary>
    [Serializable]
    public class DescriptionItem
    {
        private const string InstanceSeparator = "$";
        private const string LinkTag = "LINK";
        private const string SourceProperty = "SRC";
        private const string DestinationProperty = "DST";
        private const string ShadowCloneProperty = "SHADOW";
        private const string ModifierProperty = "MOD";

        private readonly List<DescriptionProperty> _properties = new();

        public DescriptionItem(string tag)
        {
            Tag = tag ?? throw new ArgumentNullException(nameof(tag));
        }

        public string Tag { get; }

        /// <summary>What is written after the tag, usually the item's name.</summary>
        public string OpeningAttributes { get; set; } = string.Empty;

        public List<DescriptionItem> Children { get; } = new();

        /// <summary>The text the item holds besides its properties, such as the lines of a STRINGS section.</summary>
        public string Value { get; set; }

        /// <summary>Names of the properties, in their order.</summary>
        public IEnumerable<string> PropertyNames => _properties.Select(item => item.Name);

        /// <summary>Name of the instance of a template container in the given slot.</summary>
        public static string CreateInstanceContainerName(string templateContainerName, uint modificator) =>
            $"{templateContainerName}{InstanceSeparator}{modificator}";

        /// <summary>Name of the template a container instance was made from; a template's own name is given back.</summary>
        public static string GetTemplateContainerName(string containerName)
        {
            var index = containerName?.LastIndexOf(InstanceSeparator, StringComparison.Ordinal) ?? -1;
            return index < 0 ? containerName : containerName.Substring(0, index);
        }

        public string GetPropertyValue(string name) => Find(name)?.Value;

        /// <summary>Sets a property's value, adding the property when there is none.</summary>
        public DescriptionItem SetPropertyValue(string name, string value)
        {
            GetOrAdd(name).Value = value;
            return this;
        }

        public string GetPropertyAttribute(string name) => Find(name)?.Attribute;

        public DescriptionItem SetPropertyAttribute(string name, string attribute)
        {
            GetOrAdd(name).Attribute = attribute;
            return this;
        }

        /// <summary>Names of the properties that hold the given value.</summary>
        public IEnumerable<string> GetPropertyNamesByValue(string value) =>
            _properties.Where(item => string.Equals(item.Value, value, StringComparison.Ordinal)).Select(item => item.Name).ToList();

        /// <summary>Links a source to a destination; the points are written by the variable names of their containers.</summary>
        public void SetLinkValue(LinkPoint source, LinkPoint destination, IGenerateVariableNameService names) =>
            AddLink(source, destination, names, false);

        /// <summary>Links a source to a destination through a shadow copy of the source.</summary>
        public void SetLinkValueAsShadowClone(LinkPoint source, LinkPoint destination, IGenerateVariableNameService names) =>
            AddLink(source, destination, names, true);

        /// <summary>
        /// Every link with what it sets: its own modifier (property MOD, value in its attribute) when it has one, else the
        /// default value its destination carries.
        /// Links without either are left out.
        /// </summary>
        public IEnumerable<(LinkPoint linkPoint, Modifier modifier)> GetAllLinksWithModifiers() =>
            Children.Where(item => item.Tag == LinkTag)
                .Select(item => (LinkPoint.Parse(item.GetPropertyValue(SourceProperty)), GetModifier(item)))
                .Where(item => item.Item2 != null)
                .ToList();

        /// <summary>Removes the links from <paramref name="source"/> that set the named property.</summary>
        public void RemoveModifierFromLinker(string modifierName, LinkPoint source) =>
            Children.RemoveAll(item => item.Tag == LinkTag && LinkPoint.Parse(item.GetPropertyValue(SourceProperty)).Equals(source)
                && GetModifier(item)?.Name == modifierName);

        /// <summary>Modifiers of the links whose source is the given point.</summary>
        public IEnumerable<Modifier> GetContainerLinksWithModifiers(LinkPoint linkPoint) =>
            GetAllLinksWithModifiers().Where(item => item.linkPoint.Equals(linkPoint)).Select(item => item.modifier).ToList();

        /// <summary>A copy of the item and all it holds.</summary>
        public DescriptionItem Clone()
        {
            var clone = new DescriptionItem(Tag) { OpeningAttributes = OpeningAttributes, Value = Value };
            foreach (var property in _properties) clone._properties.Add(new DescriptionProperty(property.Name) { Value = property.Value, Attribute = property.Attribute });
            clone.Children.AddRange(Children.Select(item => item.Clone()));
            return clone;
        }

        public override string ToString() => $"{Tag} {OpeningAttributes}".Trim();

        internal IEnumerable<DescriptionProperty> Properties => _properties;

        private void AddLink(LinkPoint source, LinkPoint destination, IGenerateVariableNameService names, bool shadowClone)
        {
            var link = new DescriptionItem(LinkTag)
                .SetPropertyValue(SourceProperty, source.ToPath(names))
                .SetPropertyValue(DestinationProperty, destination.ToPath(names));
            if (shadowClone) link.SetPropertyValue(ShadowCloneProperty, "YES");
            Children.Add(link);
        }

        private static Modifier GetModifier(DescriptionItem link)
        {
            var name = link.GetPropertyValue(ModifierProperty);
            if (name != null) return new Modifier(name, link.GetPropertyAttribute(ModifierProperty));
            var destination = LinkPoint.Parse(link.GetPropertyValue(DestinationProperty));
            return destination.Value == null ? null : new Modifier(Modifier.DefaultValueName, destination.Value);
        }

        private DescriptionProperty Find(string name) => _properties.FirstOrDefault(item => item.Name == name);

        private DescriptionProperty GetOrAdd(string name)
        {
            var property = Find(name);
            if (property == null) _properties.Add(property = new DescriptionProperty(name));
            return property;
        }
    }

    /// <summary>A named value of a <see cref="DescriptionItem"/>, with the attribute written in brackets after its name.</summary>
    [Serializable]
    internal sealed class DescriptionProperty
    {
        public DescriptionProperty(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public string Value { get; set; }

        public string Attribute { get; set; }
    }

    /// <summary>Makes the NODE items of a catalog: the node's value, with the address of its variable (0x and four hex digits) as the value's attribute, its PROPERTY and its DESCRIPTOR.</summary>
    public static class NodeFactory
    {
        public static DescriptionItem Create(string nodeValue, ushort address, string propertyName, string descriptorName) =>
            new DescriptionItem("NODE")
                .SetPropertyValue("PROPERTY", propertyName)
                .SetPropertyValue("VALUE", nodeValue)
                .SetPropertyAttribute("VALUE", $"0x{address:X4}")
                .SetPropertyValue("DESCRIPTOR", descriptorName);
    }

    /// <summary>Makes the NODE_KAT items that group nodes: the catalog's PROPERTY and DESCRIPTOR.</summary>
    public static class NodeCatalogFactory
    {
        public static DescriptionItem Create(string propertyName, string descriptorName) =>
            new DescriptionItem("NODE_KAT")
                .SetPropertyValue("PROPERTY", propertyName)
                .SetPropertyValue("DESCRIPTOR", descriptorName);
    }

    /// <summary>Gives the name of the variable a container is seen under in the linker.</summary>
    public interface IGenerateVariableNameService
    {
        string GetVariableNameByContainerName(string containerName);
    }

    /// <summary>Queries over lists of items.</summary>
    public static class DescriptionItemExtensions
    {
        private const string ContainerTag = "CONTAINER";
        private const string NameProperty = "NAME";
        private const string IdProperty = "ID";

        /// <summary>The items and all their descendants, parents first.</summary>
        public static IEnumerable<DescriptionItem> GetItemWithChildren(this IEnumerable<DescriptionItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in item.Children.GetItemWithChildren()) yield return child;
            }
        }

        /// <summary>The place of the first NODE item that matches, counting only the NODE items; -1 when none matches.</summary>
        public static int FindNodeWithValueIndex(this IEnumerable<DescriptionItem> items, Func<DescriptionItem, bool> predicate)
        {
            var index = 0;
            foreach (var node in items.GetNodes("NODE"))
            {
                if (predicate(node)) return index;
                index++;
            }

            return -1;
        }

        public static IEnumerable<DescriptionItem> GetNodes(this IEnumerable<DescriptionItem> items, string tag) =>
            items.Where(item => string.Equals(item.Tag, tag, StringComparison.Ordinal));

        /// <summary>Name of the container the items describe, from its CONTAINER item.</summary>
        public static string GetContainerName(this IEnumerable<DescriptionItem> items) =>
            items.GetNodes(ContainerTag).Select(item => item.GetPropertyValue(NameProperty) ?? item.OpeningAttributes).FirstOrDefault() ?? string.Empty;

        /// <summary>Renames the container the items describe, where <see cref="GetContainerName"/> reads its name.</summary>
        public static void SetContainerName(this IEnumerable<DescriptionItem> items, string name)
        {
            foreach (var container in items.GetNodes(ContainerTag))
            {
                if (container.GetPropertyValue(NameProperty) != null) container.SetPropertyValue(NameProperty, name);
                else container.OpeningAttributes = name;
            }
        }

        /// <summary>The first DESCRIPTOR item, the one that describes the root of the container's parameter tree.</summary>
        public static Entities.DescriptorSection GetRootDescriptorSection(this IEnumerable<DescriptionItem> items)
        {
            var node = items.GetNodes("DESCRIPTOR").FirstOrDefault() ?? throw new InvalidOperationException("The container has no descriptor.");
            return new Entities.DescriptorSection(node, null);
        }

        public static int GetContainerId(this IEnumerable<DescriptionItem> items) =>
            int.TryParse(items.GetNodes(ContainerTag).Select(item => item.GetPropertyValue(IdProperty)).FirstOrDefault(), out var id) ? id : 0;

        /// <summary>
        /// The strings of the STRINGS section of the given language (named after the section's tag, or in its LANG property), or of
        /// the first one; the program's language when none is given. The section's text holds a string a line, quoted and followed by a
        /// comma; a section without text has a child item a string.
        /// </summary>
        public static IEnumerable<string> GetStrings(this IEnumerable<DescriptionItem> items, string languageId = null)
        {
            languageId ??= Services.CurrentLanguageService.Instance.GetCurrentLanguageValue();
            var sections = items.GetNodes("STRINGS").ToList();
            var section = sections.FirstOrDefault(item => string.Equals(item.OpeningAttributes, languageId, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(item.GetPropertyValue("LANG"), languageId, StringComparison.OrdinalIgnoreCase))
                ?? sections.FirstOrDefault();
            if (section?.Value == null)
            {
                return section?.Children.Select(item => item.OpeningAttributes) ?? Enumerable.Empty<string>();
            }

            return section.Value.Split('\n')
                .Select(line => line.Trim().TrimEnd(','))
                .Where(line => line.Length > 0)
                .Select(line => line.Length > 1 && line[0] == '"' && line[line.Length - 1] == '"' ? line.Substring(1, line.Length - 2) : line)
                .ToList();
        }

        public static List<DescriptionItem> Clone(this IEnumerable<DescriptionItem> items) => items.Select(item => item.Clone()).ToList();

        /// <summary>The PROPERTY item with the given access, kind and type, or null.</summary>
        public static DescriptionItem FindPropertyNode(this IEnumerable<DescriptionItem> propertyNodes, bool read, bool write, bool operative, bool komplexTypes,
            string typeName, int typeSize) =>
            propertyNodes.FirstOrDefault(item =>
                IsYes(item, "READ") == read && IsYes(item, "WRITE") == write && IsYes(item, "OPERATIVE") == operative && IsYes(item, "KOMPLEX_TYPES") == komplexTypes
                && string.Equals(item.GetPropertyValue("TYPE"), typeName, StringComparison.Ordinal)
                && (int.TryParse(item.GetPropertyValue("SIZE"), out var size) ? size : -1) == typeSize);

        /// <summary>Writes changed values into the DESCRIPTOR items of the parameters they belong to.</summary>
        public static void UpdateDescriptorNodeValues(this IEnumerable<DescriptionItem> descriptorsSections, IEnumerable<DescriptionNodeValue> nodeValues)
        {
            var descriptors = descriptorsSections.GetItemWithChildren().GetNodes("DESCRIPTOR").ToList();
            foreach (var value in nodeValues)
            {
                var descriptor = descriptors.FirstOrDefault(item => Entities.DescriptorSection.ParseNumber(item.GetPropertyValue("M0x0d")) == value.ParameterId);
                descriptor?.SetPropertyValue(value.PropertyName, value.Value);
            }
        }

        /// <summary>Reads a number written in decimal or, after 0x, in hexadecimal.</summary>
        public static int ParseWithHexRecognitionAsInt(this string text) => (int)Entities.DescriptorSection.ParseNumber(text);

        /// <summary>Reads a non-negative number written in decimal or, after 0x, in hexadecimal.</summary>
        public static uint ParseWithHexRecognitionAsUint(this string text) => checked((uint)Entities.DescriptorSection.ParseNumber(text));

        private static bool IsYes(DescriptionItem item, string name) => item.GetPropertyValue(name)?.Contains("YES") ?? false;
    }

    /// <summary>
    /// Text form of item lists, as container files hold them. An item is its tag and attributes on a line, then
    /// its text (<c>= text</c>), its properties (<c>NAME(attribute) = value</c>) and children between braces.
    /// </summary>
    public static class DescriptionItemSerializer
    {
        private const string ValueMark = "= ";

        public static IEnumerable<byte> Serialize(IEnumerable<DescriptionItem> items)
        {
            var text = new StringBuilder();
            foreach (var item in items) Write(item, text, 0);
            return Encoding.UTF8.GetBytes(text.ToString());
        }

        public static List<DescriptionItem> Deserialize(Stream stream)
        {
            using var reader = new StreamReader(stream, Encoding.UTF8);
            var lines = reader.ReadToEnd().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None).Select(item => item.TrimStart()).Where(item => item.Trim().Length > 0).ToList();
            var position = 0;
            var result = new List<DescriptionItem>();
            while (position < lines.Count) result.Add(Read(lines, ref position));
            return result;
        }

        private static void Write(DescriptionItem item, StringBuilder text, int depth)
        {
            var indent = new string(' ', depth * 2);
            text.Append(indent).Append(item.Tag);
            if (!string.IsNullOrEmpty(item.OpeningAttributes)) text.Append(' ').Append(Escape(item.OpeningAttributes));
            text.AppendLine();
            text.Append(indent).AppendLine("{");
            if (item.Value != null) text.Append(indent).Append("  ").Append(ValueMark).AppendLine(Escape(item.Value));
            foreach (var property in item.Properties)
            {
                text.Append(indent).Append("  ").Append(property.Name);
                if (property.Attribute != null) text.Append('(').Append(property.Attribute).Append(')');
                text.Append(" = ").AppendLine(Escape(property.Value ?? string.Empty));
            }

            foreach (var child in item.Children) Write(child, text, depth + 1);
            text.Append(indent).AppendLine("}");
        }

        private static DescriptionItem Read(IList<string> lines, ref int position)
        {
            var head = lines[position++].TrimEnd();
            var space = head.IndexOf(' ');
            var item = new DescriptionItem(space < 0 ? head : head.Substring(0, space))
            {
                OpeningAttributes = space < 0 ? string.Empty : Unescape(head.Substring(space + 1)),
            };
            if (position >= lines.Count || lines[position].Trim() != "{") throw new FormatException(head);
            position++;
            while (lines[position].Trim() != "}")
            {
                var line = lines[position];
                if (line.StartsWith(ValueMark, StringComparison.Ordinal))
                {
                    item.Value = Unescape(line.Substring(ValueMark.Length));
                    position++;
                    continue;
                }

                var equals = line.IndexOf(" =", StringComparison.Ordinal);
                if (equals >= 0 && (position + 1 >= lines.Count || lines[position + 1].Trim() != "{"))
                {
                    var name = line.Substring(0, equals);
                    string attribute = null;
                    var bracket = name.IndexOf('(');
                    if (bracket > 0 && name.EndsWith(")", StringComparison.Ordinal))
                    {
                        attribute = name.Substring(bracket + 1, name.Length - bracket - 2);
                        name = name.Substring(0, bracket);
                    }

                    var value = line.Substring(equals + 2);
                    item.SetPropertyValue(name, Unescape(value.StartsWith(" ", StringComparison.Ordinal) ? value.Substring(1) : value));
                    if (attribute != null) item.SetPropertyAttribute(name, attribute);
                    position++;
                }
                else
                {
                    item.Children.Add(Read(lines, ref position));
                }
            }

            position++;
            return item;
        }

        private static string Escape(string value) => value.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");

        private static string Unescape(string value)
        {
            var result = new StringBuilder();
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 1 < value.Length)
                {
                    i++;
                    result.Append(value[i] switch { 'n' => '\n', 'r' => '\r', _ => value[i] });
                }
                else
                {
                    result.Append(value[i]);
                }
            }

            return result.ToString();
        }
    }
}
