/*
 * Immutable snapshot pairing an element's base snapshot with an integer identificator, both
 * assigned only in the constructor.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementBlockSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; private set; }
        
        public int Identificator { get; private set; }

        public ElementBlockSnapshot(ElementSnapshot elementSnapshot, int identificator)
        {
            Identificator = identificator;
            ElementSnapshot = elementSnapshot;
        }
    }
}
