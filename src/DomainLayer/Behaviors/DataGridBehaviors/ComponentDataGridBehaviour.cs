/*
 * Highlights grid cells whose text contains the filter text, ignoring case, but only in columns
 * registered for filtering. Callers register column indexes, set the text with UpdateText, and
 * call OnCellPainting while each cell is painted.
 */
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Behaviors.DataGridBehaviors;

public class ComponentDataGridBehaviour : IDataGridViewCellHighlightBehaviour
{
	private string _filterText;

	private readonly List<int> _columnIds;

	public ComponentDataGridBehaviour()
	{
		_columnIds = new List<int>();
		_filterText = string.Empty;
	}

	public void AddFilteringColumnIndex(int index)
	{
		if(!_columnIds.Contains(index))
			_columnIds.Add(index);
	}

	public void RemoveFilteringColumnIndex(int index)
	{
		if (_columnIds.Contains(index))
			_columnIds.Remove(index);
	}
	public void UpdateText(string textFilter)
	{
		_filterText = textFilter;
	}

	public void OnCellPainting(DataGridViewCellPaintingEventArgs e,NPalette dataGridPalette)
	{
		if (!_columnIds.Contains(e.ColumnIndex))
			return;

		// Without this check an empty filter would highlight every cell, since any string contains
		// the empty string.
		if(!String.IsNullOrEmpty(_filterText))
		{
			if(e.Value?.ToString()?.ToLowerInvariant().Contains(_filterText.ToLowerInvariant()) == true)
				e.CellStyle.BackColor = dataGridPalette.ColorTable.Highlight;
		}
	}
}
