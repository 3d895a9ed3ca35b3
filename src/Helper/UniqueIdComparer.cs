/*
 * Treats two INUniquelyIdentifiable objects as equal when their UniqueId values match, and is
 * exposed as one shared instance.
 */
using Nevron.Dom;
using System.Collections.Generic;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Класс сравнения <see cref="INUniquelyIdentifiable"/> по глобальному уникальному идентификатору.
    /// </summary>
    internal sealed class UniqueIdComparer : EqualityComparer<INUniquelyIdentifiable>
    {
        private static readonly UniqueIdComparer _instance = new UniqueIdComparer();

        internal static UniqueIdComparer Instance => _instance;

        /// <inheritdoc/>
        public override bool Equals(INUniquelyIdentifiable x, INUniquelyIdentifiable y)
        {
            // This also makes two nulls equal.
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x is null || y is null)
            {
                return false;
            }

            return x.UniqueId == y.UniqueId;
        }

        /// <inheritdoc/>
        public override int GetHashCode(INUniquelyIdentifiable obj)
        {
            // Null hashes to 0, which fits Equals treating two nulls as equal.
            return obj?.UniqueId.GetHashCode() ?? 0;
        }
    }
}
