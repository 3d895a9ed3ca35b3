/*
 * Asks for a save path through a standard save-file dialog with the given title, filter and
 * starting filter index, and returns the chosen file name. Any result other than OK throws
 * OperationCanceledException.
 */
using System;
using ProgramRelayFBD.ApplicationLayer;
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public sealed class ShowSaveFileDialog : IShowSaveFileDialog
{
    #region IShowSaveFileDialog Members

    public string Show(string title, string filter, int filterIndex, IWin32Window owner)
    {
        SaveFileDialog saveFileDialog = new()
        {
            Filter = filter,
            Title = title,
            FilterIndex = filterIndex
        };
        if (saveFileDialog.ShowDialog(owner) != DialogResult.OK)
            throw new OperationCanceledException();

        return saveFileDialog.FileName;
    }

    #endregion
}
