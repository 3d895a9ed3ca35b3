/*
 * Value object for one function input, equal to another when both name and data type match. The
 * constructor rejects the data type value -1 with ArgumentNullException; the name is not checked.
 */
using System;
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class FunctionInput : ValueObject<FunctionInput>
    {
        public string Name { get; }
        public VariableType DataType { get; }

        public FunctionInput(string name, VariableType dataType)
        {
            if (dataType == (VariableType)(-1))
            {
                throw new ArgumentNullException(nameof(dataType));
            }
            Name = name;
            DataType = dataType;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Name;
            yield return DataType;
        }
    }
}
