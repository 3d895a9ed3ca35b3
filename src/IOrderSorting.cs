/*
 * Execution-order contract: group, numeric order and order shape creation.
 */
namespace ProgramRelayFBD
{
    public interface IOrderSorting
    {
        GroupOrder OrderGroup { get; }
        int Order { get; set; }

        ShapeOrderExecution CreateOrderShapes(int executionOrder);
    }
}
