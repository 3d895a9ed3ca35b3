/*
 * Asynchronously builds a named macro from a selection of diagram nodes, working with a library
 * document, a progress view model and the drawing view presenter, plus a group name, type
 * namespace and scheme view.
 */
using System.Collections.Generic;
using Nevron.Dom;
using Nevron.Diagram;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IGenerateMacroFromSelectionService
{
    Task GenerateMacroFromSelection(IEnumerable<INNode> selectionNodes, string name, NLibraryDocument libraryGroup, ProgressViewModel model,
            IDrawingViewPresenter drawingViewPresenter, string groupName, string typeNamespace, ISchemeView schemeView);
}
