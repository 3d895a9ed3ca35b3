/*
 * Drawing view presenter operations: running an async function under a titled progress form,
 * aligning diagram nodes to the grid of a scheme view, and copying elements and variables to the
 * clipboard. The clipboard call names everything by Guid, including the source document and the
 * connected-from and connected-to elements.
 */
using System.Collections.Generic;
using Nevron.Dom;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IDrawingViewPresenter
{
    Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func);
    void AlignToGrid(NNodeList nodes, ISchemeView schemeView);
    void SetDataToClipboard(IDrawingDocumentRepository drawingDocumentRepository, IEnumerable<Guid> elementsGuid, IEnumerable<Guid> variablesGuids, Guid sourceDocumentUniqueId, IEnumerable<Guid> fromConnectedElementsGuids, IEnumerable<Guid> toConnectedElementsGuids);
}
