/*
 * Shows usages of a function, found by Guid in a project document, on a usages panel presenter.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;

namespace ProgramRelayFBD.ApplicationLayer.ST;

public interface IShowFunctionUsagesService
{
    void ShowByUniqueId(Guid functionUId, DrawingDocument projectDocument, IUsagesPanelPresenter usagesPanelPresenter);
}
