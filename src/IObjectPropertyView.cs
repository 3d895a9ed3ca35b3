/*
 * Passes an element to the property view for selection.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD
{
    public interface IObjectPropertyView
    {
        void SelectElement(ISelectableElement selectableElement);
    }
}
