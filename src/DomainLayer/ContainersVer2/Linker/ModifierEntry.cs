/*
 * Value object pairing a modifier name with its value. It can be built straight from a description
 * node value, with the property name becoming the modifier. Equality uses both name and value,
 * while EqualsByModifierName matches on the name alone. That makes it possible to find an entry
 * for the same modifier even when its value has changed.
 */
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.General;
using System.Collections.Generic;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker
{
    public sealed class ModifierEntry : ValueObject<ModifierEntry>
    {
        public string Modifier { get; }
        public string Value { get; }

        public ModifierEntry(string modifier, string value)
        {
            Modifier = modifier;
            Value = value;
        }

        public static ModifierEntry FromDescriptionNodeValue(DescriptionNodeValue nodeValue)
        {
            return new ModifierEntry(nodeValue.PropertyName, nodeValue.Value);
        }

        /// <summary>
        /// Uses an invariant-culture comparison, not ordinal; other is dereferenced, so null
        /// throws.
        /// </summary>
        public bool EqualsByModifierName(ModifierEntry other)
        {
            return string.Equals(Modifier, other.Modifier, System.StringComparison.InvariantCulture);
        }

        /// <summary>
        /// Name and value both count, so the same modifier with a different value is a different
        /// entry.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Modifier;
            yield return Value;
        }

        public override string ToString()
        {
            return $"{nameof(ModifierEntry)} [{nameof(Modifier)}={Modifier}, {nameof(Value)}={Value}]";
        }
    }
}
