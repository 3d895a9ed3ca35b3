/*
 * Immutable snapshot pairing an element's base snapshot with its output index and execution order,
 * all set in the constructor.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementOutputSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; private set; }

        public int Index { get; private set; }

        public int OrderExecution { get; private set; }

        public ElementOutputSnapshot(ElementSnapshot elementSnapshot, int index, int orderExecution)
        {
            ElementSnapshot = elementSnapshot;
            Index = index;
            OrderExecution = orderExecution;
        }
    }
}
