using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace ProgramRelayFBD.Tests.Scheme
{
    /// <summary>
    /// The compiler walks the scheme from the elements that have an execution order, sorted by the order comparer: feedback
    /// connections first, then retain elements, then outputs, and within each group by the order the user set.
    /// </summary>
    public class ExecutionOrderTests
    {
        [Fact]
        public void RootsAreSortedByGroupThenByOrder_AndMissingOnesGoLast()
        {
            var output1 = new Root(GroupOrder.Output, 1);
            var output2 = new Root(GroupOrder.Output, 2);
            var retain = new Root(GroupOrder.Retain, 5);
            var feedBack = new Root(GroupOrder.FeedBack, 9);
            var roots = new List<IOrderSorting?> { output2, null, retain, output1, feedBack };

            roots.Sort(OrderComparer.Current);

            Assert.Equal(new IOrderSorting?[] { feedBack, retain, output1, output2, null }, roots.ToArray());
        }

        private sealed class Root : IOrderSorting
        {
            public Root(GroupOrder group, int order)
            {
                OrderGroup = group;
                Order = order;
            }

            public GroupOrder OrderGroup { get; }

            public int Order { get; set; }

            public ShapeOrderExecution CreateOrderShapes(int executionOrder) => throw new System.NotSupportedException();
        }
    }
}
