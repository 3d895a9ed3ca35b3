/*
 * Contract for scrolling a view to a given Element.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IScrollToElementFacade
    {
        void ScrollToElement(Element element);
    }
}
