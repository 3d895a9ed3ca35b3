/*
 * Generic value object for an inclusive range, equal to another range when both bounds are equal.
 */
using System;
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer
{
    public sealed class ValueRange<T> : ValueObject<ValueRange<T>>
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public ValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return MinValue;
            yield return MaxValue;
        }

        /// <summary>
        /// Определяет, принадлежит ли значение указанному диапазону.
        /// </summary>
        /// <param name="value">Проверяемое значение.</param>
        /// <returns>выполняется ли условие принадлежности в указанному диапазону.</returns>
        public bool Contains(T value)
        {
            // Works only when the value implements IComparable<T>; otherwise, including a null
            // value, InvalidOperationException is thrown. Example with int 1..5: Contains(1) and
            // Contains(5) are true, Contains(6) is false; with bounds 5..1 no value passes.
            if (!(value is IComparable<T> comparableValue))
            {
                throw new InvalidOperationException();
            }

            return comparableValue.CompareTo(MinValue) >= 0 &&
                   comparableValue.CompareTo(MaxValue) <= 0;
        }
    }
}
