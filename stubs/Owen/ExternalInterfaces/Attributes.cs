// Stand-in for the maker's property-grid attributes (Owen.ExternalInterfaces): texts looked up by resource name, and properties shown or locked by another property's value.
using System.ComponentModel;
using System.Reflection;
using System.Resources;

namespace Owen.ExternalInterfaces
{
    /// <summary>
    /// Finds a text by its resource name in the string resources (Properties.Resources) of the loaded assemblies:
    /// the program's own first, then the libraries'. A name found nowhere is shown as it is.
    /// </summary>
    public static class ResourceText
    {
        private static readonly object Sync = new object();
        private static List<ResourceManager> _managers;

        public static string Get(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            foreach (var manager in Managers())
            {
                try
                {
                    var text = manager.GetString(name);
                    if (text != null)
                    {
                        return text;
                    }
                }
                catch (MissingManifestResourceException)
                {
                }
            }
            return name;
        }

        private static List<ResourceManager> Managers()
        {
            lock (Sync)
            {
                if (_managers == null || _managers.Count == 0)
                {
                    var stubs = typeof(ResourceText).Assembly;
                    _managers = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(item => !item.IsDynamic)
                        .OrderBy(item => item == stubs)
                        .SelectMany(item => SafeResourceNames(item)
                            .Where(name => name.EndsWith(".Properties.Resources.resources", StringComparison.Ordinal))
                            .Select(name => new ResourceManager(name.Substring(0, name.Length - ".resources".Length), item)))
                        .ToList();
                }
                return _managers;
            }
        }

        private static string[] SafeResourceNames(Assembly assembly)
        {
            try
            {
                return assembly.GetManifestResourceNames();
            }
            catch (NotSupportedException)
            {
                return new string[0];
            }
        }
    }

    /// <summary>A description given by the name of its text in the string resources.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class MyDescriptionAttribute : DescriptionAttribute
    {
        public MyDescriptionAttribute(string resourceName) : base(resourceName)
        {
        }

        public override string Description => ResourceText.Get(DescriptionValue);
    }

    /// <summary>A display name given by the name of its text in the string resources.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Field)]
    public class MyDisplayNameAttribute : DisplayNameAttribute
    {
        public MyDisplayNameAttribute(string resourceName) : base(resourceName)
        {
        }

        public override string DisplayName => ResourceText.Get(DisplayNameValue);
    }

    /// <summary>A category given by the name of its text in the string resources.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class MyCategoryAttribute : CategoryAttribute
    {
        public MyCategoryAttribute(string resourceName) : base(resourceName)
        {
        }

        protected override string GetLocalizedString(string value) => ResourceText.Get(value);
    }

    /// <summary>
    /// Ties a property to the value of another property of the same object, named by <see cref="NameProperty"/>
    /// (a dotted path such as "List.Count" reads through nested properties).
    /// </summary>
    public abstract class DependentPropertyAttribute : Attribute
    {
        /// <summary>Name, or dotted path, of the property that decides.</summary>
        public string NameProperty { get; set; }

        /// <summary>The value of that property for which the condition holds.</summary>
        public object Value { get; set; }

        /// <summary>Turns the condition over: it holds while the property does not have the value.</summary>
        public bool IsNegative { get; set; }

        /// <summary>True when the deciding property of the component has the value (or has not, for a negative condition).</summary>
        public bool IsEquals(object component)
        {
            object current = component;
            foreach (var name in NameProperty.Split('.'))
            {
                if (current == null)
                {
                    break;
                }
                // A component without that property reads as null, as the property grid of a base class's objects needs.
                current = current.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(current, null);
            }
            var equals = Equals(current, Value)
                || (current != null && Value != null && current.GetType() != Value.GetType() && Value is IConvertible
                    && current is IConvertible && Equals(current, Convert.ChangeType(Value, current.GetType())));
            return equals != IsNegative;
        }
    }

    /// <summary>The property is shown only while the condition holds.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class DependentBrowsableAttribute : DependentPropertyAttribute
    {
        /// <summary>The property types that the macro editor keeps even when the property is otherwise left out.</summary>
        public Type[] ExclusiveType { get; set; } = new Type[0];
    }

    /// <summary>The property is read-only while the condition holds.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class DependentReadOnlyAttribute : DependentPropertyAttribute
    {
    }
}
