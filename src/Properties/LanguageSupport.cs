// The few framework types that C# language features need and .NET Framework 4.8 lacks:
// init accessors and records (IsExternalInit), platform attributes, and ranges over strings (Index, Range).

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Needs no members, because only the type's existence is looked up.
    /// </summary>
    internal static class IsExternalInit
    {
    }
}

namespace System.Runtime.Versioning
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
    internal sealed class SupportedOSPlatformAttribute : Attribute
    {
        public SupportedOSPlatformAttribute(string platformName) => PlatformName = platformName;

        public string PlatformName { get; }
    }
}

namespace System
{
    internal readonly struct Index
    {
        private readonly int _value;

        /// <summary>
        /// A from-end index is kept as its bitwise complement, which makes it negative: ^0 is
        /// stored as -1 and ^1 as -2.
        /// </summary>
        public Index(int value, bool fromEnd = false) => _value = fromEnd ? ~value : value;

        public static implicit operator Index(int value) => new Index(value);

        /// <summary>
        /// For length 5, ^0 gives 5 - 1 + 1 = 5 and ^1 gives 5 - 2 + 1 = 4; a from-start index is
        /// returned unchanged.
        /// </summary>
        public int GetOffset(int length) => _value < 0 ? length + _value + 1 : _value;
    }

    internal readonly struct Range
    {
        public Range(Index start, Index end)
        {
            Start = start;
            End = end;
        }

        public Index Start { get; }

        public Index End { get; }

        public static Range StartAt(Index start) => new Range(start, new Index(0, true));

        public static Range EndAt(Index end) => new Range(new Index(0), end);

        /// <summary>
        /// Runs from 0 to ^0, which covers the whole length.
        /// </summary>
        public static Range All => new Range(new Index(0), new Index(0, true));
    }
}
