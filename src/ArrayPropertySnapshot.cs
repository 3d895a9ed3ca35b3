using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Immutable form of an ArrayProperty; both arrays are paired by index and must have equal
    /// length.
    /// </summary>
    public sealed class ArrayPropertySnapshot
    {
        /// <summary>
        /// Имена всех свойств.
        /// </summary>
        public string[] UniquePropertyNames { get; }

        /// <summary>
        /// Снимки всех свойств.
        /// </summary>
        public PropertyItemSnapshot[] PropertyItemSnapshots { get; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ArrayPropertySnapshot"/>.
        /// </summary>
        /// <param name="uniquePropertyNames">Имена всех свойств.</param>
        /// <param name="propertyItemSnapshots">Снимки всех свойств.</param>
        /// <exception cref="ArgumentNullException"><paramref name="uniquePropertyNames"/> is <see langword="null"/>.<br/>- или -<br/>
        /// <paramref name="propertyItemSnapshots"/> is <see langword="null"/>.</exception>
        public ArrayPropertySnapshot(IEnumerable<string> uniquePropertyNames, IEnumerable<PropertyItemSnapshot> propertyItemSnapshots)
        {
            // Copies the inputs so later changes to the sources do not alter the snapshot; a null
            // argument fails here.
            UniquePropertyNames = uniquePropertyNames.ToArray();
            PropertyItemSnapshots = propertyItemSnapshots.ToArray();
        }
    }
}
