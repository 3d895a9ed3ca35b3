/*
 * The view contract used for serialization. It provides window access, hello-window pausing, the
 * project state, the presenters, open document access, title updates, and asynchronous closing of
 * all documents.
 */
using Nevron.Diagram;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Project;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ProgramRelayFBD
{
    public interface ISerializationView : IWindow, IManagerHelloWindow
    {
        event EventHandler ClosedAllDocuments;

        PopupNotifyService PopupNotifyService { get; }
        IProjectState Project { get; set; }
        FormPresenter Presenter { get; }
        LibraryPresenter LibraryPresenter { get; }

        T GetActiveDocument<T>() where T : class;
        DrawingDocument GetProjectDocument();
        IEnumerable<NUIDocument> GetAllOpenDocuments();
        void UpdateTitleForm();
        /// <summary>
        /// Returns a bool from the task, so callers can learn whether every document was closed.
        /// </summary>
        Task<bool> CloseAllDocuments();
        /// <summary>
        /// Attach and detach form a pair for hooking a drawing document's modified notifications.
        /// </summary>
        void AttachToModifiedEvent(NDrawingDocument doc);
        void DetachFromModifiedEvent(NDrawingDocument doc);
    }
}
