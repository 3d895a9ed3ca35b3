/*
 * Library window contract: the type of document it uses, the master removal command and the active
 * document.
 */
using Nevron.UI.WinForm.Controls;
using System;

namespace ProgramRelayFBD
{
    public interface ILibraryView
    {
        event EventHandler ClosedAllDocuments;

        Type TypeLibraryDocument { get; }
        NCommand CommandRemoveLibraryMaster { get; }

        /// <summary>
        /// Returns the active document as T. The class constraint allows a null result.
        /// </summary>
        T GetActiveDocument<T>() where T : class;
    }
}
