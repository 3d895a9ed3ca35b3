/*
 * Orders IOrderSorting items first by OrderGroup and then by Order. Because the comparer holds no
 * state, a single shared instance is exposed through Current.
 */
using System.Collections;
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    internal class OrderComparer : IComparer, IComparer<IOrderSorting>
    {
        private OrderComparer()
        {
        }

        private static readonly OrderComparer current = new OrderComparer();

        /// <summary>Единственный экземпляр сравнителя.</summary>
        public static OrderComparer Current
        {
            get { return current; }
        }

        /// <summary>Сравнивает два объекта по группе и порядку.</summary>
        /// <returns>Результат сравнения.</returns>
        /// <param name="x">Первый сравниваемый объект.</param>
        /// <param name="y">Второй сравниваемый объект.</param>
        public int Compare(object x, object y)
        {
            // Arguments that do not implement IOrderSorting become null through the as cast, so
            // they sort the same way as null values.
            return Compare(x as IOrderSorting, y as IOrderSorting);
        }

        /// <summary>Сравнивает два объекта по группе и порядку.</summary>
        /// <returns>Результат сравнения.</returns>
        /// <param name="ios1">Первый сравниваемый объект.</param>
        /// <param name="ios2">Второй сравниваемый объект.</param>
        public int Compare(IOrderSorting ios1, IOrderSorting ios2)
        {
            // Nulls go after non-null items: a null x against a real y returns 1, the reverse
            // returns -1, and two nulls compare equal.
            if (ios1 == null && ios2 != null)
                return 1;
            if (ios1 != null && ios2 == null)
                return -1;

            if (ios1 == null)
                return 0;

            // Only the sign matters. OrderGroup 1 against 3 gives -2, which puts x first. Equal
            // groups fall through to Order: for example, 5 against 2 gives 3, which puts x after
            // y.
            int val = ios1.OrderGroup - ios2.OrderGroup;
            if (val != 0)
                return val;

            return ios1.Order - ios2.Order;
        }
    }
}
