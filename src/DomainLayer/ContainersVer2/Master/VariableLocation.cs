/*
 * Value object locating a variable by storage area and offset. Instances come only from the three
 * internal factories. The private constructor rejects a negative offset and StorageType.None.
 */
using Owen.General;
using Owen.ProgrammableRelay;
using System.Collections.Generic;
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class VariableLocation : ValueObject<VariableLocation>
    {
        public StorageType Storage { get; }

        public int Offset { get; }

        private VariableLocation(int offset, StorageType storage)
        {
            if (offset < 0) throw new System.ArgumentOutOfRangeException(nameof(offset));
            // The exception's message is the parameter name, not a description.
            if (storage == StorageType.None) throw new System.ArgumentException(nameof(storage));
            Storage = storage;
            Offset = offset;
        }

        /// <summary>
        /// Uses the variable's Address as the offset and its template's storage type; a template
        /// with StorageType.None throws.
        /// </summary>
        internal static VariableLocation FromVariable(BaseVariable variable) => new VariableLocation(variable.Address, variable.Template.StorageType);

        internal static VariableLocation FromOutputOffset(int offset) => new VariableLocation(offset, StorageType.Output);

        internal static VariableLocation FromInputOffset(int offset) => new VariableLocation(offset, StorageType.Input);

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Offset;
            yield return Storage;
        }

        public override string ToString()
        {
            return $"{nameof(Offset)}={Offset}, {nameof(Storage)}={Storage}";
        }
    }
}
