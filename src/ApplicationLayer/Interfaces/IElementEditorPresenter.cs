/*
 * Opens document editors, either asynchronously by document id, returning the NUIDocument tab and
 * optionally passing failure text to a callback, or by function id.
 */
using System;
using System.Threading.Tasks;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IElementEditorPresenter
{
    Task<NUIDocument> ShowDocumentEditor(Guid documentId, Action<string>? failedCallback = null);
    void ShowDocumentByFunctionId(Guid functionId);
}
