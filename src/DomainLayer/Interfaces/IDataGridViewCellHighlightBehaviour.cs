/*
 * Highlights filter text in grid cells during painting, limited to the columns registered by
 * index.
 */
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.DomainLayer.Interfaces;
public interface IDataGridViewCellHighlightBehaviour
{
    void AddFilteringColumnIndex(int index);
    void RemoveFilteringColumnIndex(int index);
    void UpdateText(string textFilter);
    void OnCellPainting(DataGridViewCellPaintingEventArgs e, NPalette dataGridPalette);
}
