/*
 * Immutable snapshot of a logic element: the base element snapshot, the pin default value held as
 * an untyped object, and the function block type.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Functions
{
    public sealed class ElementLogicSnapshot
    {
        public ElementSnapshot ElementSnapshot { get; }

        public object PinDefaultValue { get; }

        public FB FbType { get; }

        public ElementLogicSnapshot(ElementSnapshot elementSnapshot, object pinDefaultValue, FB fbType)
        {
            ElementSnapshot = elementSnapshot;
            PinDefaultValue = pinDefaultValue;
            FbType = fbType;
        }
    }
}
