/*
 * Value object for a polling period. Instances come only from the two factories, because the init
 * accessors are private.
 */
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class Period : ValueObject<Period>
    {
        public int Value { get; private init; }

        public bool Enabled { get; private init; }

        /// <summary>
        /// Any non-negative value is enabled, including 0. A negative value gives a disabled period
        /// whose Value stays 0; for example, FromValue(-5) equals AsDisabled().
        /// </summary>
        internal static Period FromValue(int value)
        {
            return value >= 0
                ? new Period { Enabled = true, Value = value }
                : new Period { Enabled = false };
        }

        internal static Period AsDisabled()
        {
            return new Period { Enabled = false };
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Enabled;
            yield return Value;
        }

        public override string ToString()
        {
            return $"{nameof(Period)} [{nameof(Enabled)}={Enabled}, {nameof(Value)}={Value}]";
        }
    }
}
