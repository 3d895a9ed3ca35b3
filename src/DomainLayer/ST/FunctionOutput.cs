/*
 * Value object for a function's return type; two outputs are equal exactly when their data types
 * are equal, and any data type value is accepted.
 */
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class FunctionOutput : ValueObject<FunctionOutput>
    {
        public VariableType DataType { get; }

        public FunctionOutput(VariableType dataType)
        {
            DataType = dataType;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return DataType;
        }
    }
}
