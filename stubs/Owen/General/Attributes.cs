// Stand-in for the maker's property aliases (Owen.General): the names under which element properties are reached from outside.
namespace Owen.General
{
    /// <summary>Marks a property that is reached from outside the element under the given name.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExternalPropertyAttribute : Attribute
    {
        public ExternalPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    namespace Aliases
    {
        /// <summary>Names of the properties that elements share.</summary>
        public static class PropertyNames
        {
            public const string Value = nameof(Value);

            public const string Time = nameof(Time);
        }
    }
}
