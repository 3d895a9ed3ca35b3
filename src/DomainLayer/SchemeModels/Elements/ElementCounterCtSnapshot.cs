/*
 * Immutable snapshot of a counter block: the block snapshot it extends, whether retain is used,
 * and a float final value, all fixed at construction.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementCounterCtSnapshot
    {
        public ElementBlockSnapshot ElementBlockSnapshot { get; private set; }

        public bool IsUseRetain { get; private set; }

        public float FinalValue { get; private set; }

        public ElementCounterCtSnapshot(ElementBlockSnapshot elementBlockSnapshot, bool isUseRetain, float finalValue)
        {
            ElementBlockSnapshot = elementBlockSnapshot;
            IsUseRetain = isUseRetain;
            FinalValue = finalValue;
        }
    }
}
