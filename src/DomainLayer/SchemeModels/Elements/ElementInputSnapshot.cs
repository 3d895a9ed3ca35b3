/*
 * Immutable snapshot pairing an element's base snapshot with its input index, both set only by the
 * constructor.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementInputSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; private set; }

        public int Index { get; private set; }

        public ElementInputSnapshot(ElementSnapshot elementSnapshot, int index)
        {
            ElementSnapshot = elementSnapshot;
            Index = index;
        }
    }
}
