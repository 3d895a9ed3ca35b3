/*
 * Main window presenter managing document tabs: project document tabs, ST function tabs added,
 * removed, retitled, shown and fetched by function id, tab activation and document title updates.
 * Lookup by drawing document id may return null; lookup by function id is not declared nullable.
 */
using System;
using System.Windows;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IMainPresenter
{
    void UpdateTitleDocument(IDocument doc);
    void AddNewTabByStFunction(Guid functionId, object control, string title);
    void RemoveTabByFunctionId(Guid functionId);
    void AddTabOfProjectDocument(DrawingDocument document, string nameDocument, bool isNewDocument);
    void ShowDocumentByFunctionId(Guid functionId);
    void UpdateTitleDocumentByFunctionId(Guid functionId, string newTitle);
    NUIDocument GetTabByFunctionId(Guid functionId);
    void ActivateTab(NUIDocument tab);
    NUIDocument? GetTabByDrawingDocumentId(Guid drawingDocumentId);
}
