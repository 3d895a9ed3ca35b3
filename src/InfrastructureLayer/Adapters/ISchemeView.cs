/*
 * Scheme drawing view that also holds library components, with BeginInit and EndInit bracketing
 * setup and grid alignment of a node list.
 */
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface ISchemeView : IDrawingView, IDocumentContainerWithLibraryComponents
    {
        void BeginInit();
        void EndInit();
        void AlignToGrid(NNodeList nodes);
    }
}
