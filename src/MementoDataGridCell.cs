/*
 * Keeps each grid cell's ReadOnly flag in a dictionary keyed by the cell object, together with a
 * row selection. SaveStates records the flags and, if RestoreState has stored a selection earlier,
 * scrolls to and selects its first row; RestoreState puts back the recorded flags and stores the
 * grid's SelectedRows. Cells not recorded, such as those of rows added later, keep their current
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    internal sealed class MementoDataGridCell
    {
        private readonly Dictionary<DataGridViewCell, bool> states;
        private IList selectedRows;

        internal MementoDataGridCell()
        {
            states = new Dictionary<DataGridViewCell, bool>();
        }

        internal void RestoreState(DataGridView dataGrid)
        {
            foreach (DataGridViewRow dataGridRow in dataGrid.Rows)
            {
                foreach (DataGridViewCell cell in dataGridRow.Cells)
                {
                    bool value;

                    if (states.TryGetValue(cell, out value))
                        cell.ReadOnly = value;
                }
            }

            selectedRows = dataGrid.SelectedRows;
        }

        internal void SaveStates(DataGridView dataGrid)
        {
            foreach (DataGridViewRow dataGridRow in dataGrid.Rows)
            {
                foreach (DataGridViewCell cell in dataGridRow.Cells)
                    states[cell] = cell.ReadOnly;
            }

            if (selectedRows == null || selectedRows.Count <= 0)
                return;

            var firstRowIndex = ((DataGridViewRow)selectedRows[0]).Index;

            // A negative index means the row has no position in a grid to scroll to.
            if (firstRowIndex < 0)
                return;

            dataGrid.FirstDisplayedScrollingRowIndex = firstRowIndex;
            dataGrid.Refresh();
            dataGrid.CurrentCell = dataGrid.Rows[firstRowIndex].Cells[0];
            dataGrid.Rows[firstRowIndex].Selected = true;
        }
    }
}
