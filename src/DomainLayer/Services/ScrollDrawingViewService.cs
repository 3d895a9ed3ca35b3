/*
 * Selects an element in the property view, then uses the drawing's SearchService to clear earlier
 * results and find the element by its unique id.
 */
using Nevron.Diagram;
using Nevron.Dom;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services;

/// <summary>
/// Реализует функционал выделения(центрирования) и показа свойств элемента
/// </summary>
internal sealed class ScrollDrawingViewService : IScrollToElementFacade
{
    private readonly IObjectPropertyView _objectPropertyView;

    public ScrollDrawingViewService(IObjectPropertyView objectPropertyView)
    {
        _objectPropertyView = objectPropertyView;
    }

    public void ScrollToElement(Element element)
    {
        _objectPropertyView.SelectElement(element);
        INDocumentService service = element.Drawing.GetServiceOfType(typeof(SearchService));
        var searchService = (SearchService) service;
        // Previous results are cleared before the new search so that they are not kept alongside
        // this element's match.
        searchService.ClearResults();
        searchService.FindElementById(element.UniqueId);
    }
}
