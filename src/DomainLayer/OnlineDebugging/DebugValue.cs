/*
 * A value object for a pin's debug value, made of raw bytes, a stack cell index and a fixed flag.
 * Equality compares the bytes one by one, then the index and the flag, so instances with equal
 * contents in distinct arrays are equal.
 */
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class DebugValue : ValueObject<DebugValue>
    {
        public static DebugValue Empty { get; } = new DebugValue(new byte[4], 0, false);
        public byte[] Value { get; }
        public int StackCellIndex { get; }
        public bool Fixed { get; }

        public DebugValue(byte[] value, int stackCellIndex, bool @fixed)
        {
            Value = value;
            StackCellIndex = stackCellIndex;
            Fixed = @fixed;
        }

        /// <inheritdoc />
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            foreach (var item in Value)
                yield return item;
            yield return StackCellIndex;
            yield return Fixed;
        }
    }
}
