/*
 * Serializable, flat copy of a function's state in which the inputs are split into two parallel
 * arrays of names and data types, index i of each describing the same input. Function rebuilds its
 * input list by pairing these arrays by position.
 */
using System;
using System.Linq;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ST
{
    [Serializable]
    public sealed class FunctionSnapshot
    {
        public Guid Id { get; }
        public string[] InputNames { get; }
        public VariableType[] InputDataTypes { get; }
        public VariableType OutputDataType { get; }
        public string Name { get; }
        public string SourceCode { get; }
        public Guid LastModificationId { get; }

        public FunctionSnapshot(Guid id, FunctionInput[] inputs, FunctionOutput output, string name, string sourceCode, Guid lastModificationId)
        {
            Id = id;
            InputNames = inputs.Select(item => item.Name).ToArray();
            InputDataTypes = inputs.Select(item => item.DataType).ToArray();
            OutputDataType = output.DataType;
            Name = name;
            SourceCode = sourceCode;
            LastModificationId = lastModificationId;
        }
    }
}
