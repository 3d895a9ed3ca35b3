namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;

using System.Collections.Generic;

using Owen.ProgrammableRelay;

/// <summary>
/// Table of the casts between variable types: a value casts to a type of its own kind (bit, integer,
/// floating point) that is at least as wide, so a byte or word parameter fits a DWord variable but
/// not the reverse, and no kind casts to another.
/// </summary>
internal static class VariableTypeCast
{
    private enum Kind
    {
        Bit,
        Integer,
        FloatingPoint
    }

    private static readonly Dictionary<VariableType, (Kind Kind, int Width)> Types = new()
    {
        [VariableType.Bool] = (Kind.Bit, 1),
        [VariableType.Bit8] = (Kind.Integer, 8),
        [VariableType.Byte] = (Kind.Integer, 8),
        [VariableType.Bit16] = (Kind.Integer, 16),
        [VariableType.Word] = (Kind.Integer, 16),
        [VariableType.BitFieldU2] = (Kind.Integer, 16),
        [VariableType.Bit32] = (Kind.Integer, 32),
        [VariableType.Dword] = (Kind.Integer, 32),
        [VariableType.DWord] = (Kind.Integer, 32),
        [VariableType.Float32] = (Kind.FloatingPoint, 32),
        [VariableType.Float] = (Kind.FloatingPoint, 32),
        [VariableType.Real] = (Kind.FloatingPoint, 32)
    };

    /// <summary>
    /// True when a value of type <paramref name="from"/> can be cast to type <paramref name="to"/>; a type
    /// the table does not list casts only to itself.
    /// </summary>
    public static bool Check(VariableType from, VariableType to)
    {
        if (from == to)
            return true;

        return Types.TryGetValue(from, out var source)
               && Types.TryGetValue(to, out var target)
               && source.Kind == target.Kind
               && source.Width <= target.Width;
    }
}
