/*
 * Command that scrolls the document's main drawing view to the element; it can run only while the
 * element belongs to a document.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    public class ScrollToElementCommand : ICommand
    {
        private readonly Element _element;
        public ScrollToElementCommand(Element element)
        {
            _element = element;
        }
        /// <summary>
        /// The method is async void, so callers return before the scroll finishes. Nothing happens
        /// if the document is not a DrawingDocument or has no main DrawingView.
        /// </summary>
        public async void Execute()
        {
            if (_element.Document is DrawingDocument doc && doc.GetMainView() is DrawingView view)
                await view.ScrollCanvasToNode(_element);
        }

        public bool CanExecute()
        {
            return _element.Document != default;
        }
    }
}
