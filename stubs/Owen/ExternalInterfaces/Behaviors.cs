// Stand-in for the maker's grid behaviours (Owen.ExternalInterfaces.Behaviors): the trailing empty row through which a grid's user adds items.
using System.Reflection;
using System.Windows.Forms;

namespace Owen.ExternalInterfaces.Behaviors
{
    /// <summary>
    /// A grid whose list ends with an empty item: when the user gives a key cell of that last row a value, the item is
    /// reported by <see cref="ItemAdding"/> and a new empty item is put at the end with the given action, when one is given
    /// (a grid without it adds no rows).
    /// </summary>
    public sealed class AddNewRowBehavior
    {
        private readonly DataGridView _grid;
        private readonly Func<DataGridViewCell, bool> _isKeyCell;
        private readonly Action _addNewItem;

        public AddNewRowBehavior(Control owner, DataGridView grid, Func<DataGridViewCell, bool> isKeyCell, Action addNewItem)
        {
            _grid = grid ?? throw new ArgumentNullException(nameof(grid));
            _isKeyCell = isKeyCell ?? throw new ArgumentNullException(nameof(isKeyCell));
            _addNewItem = addNewItem;
            _grid.CellValueChanged += OnCellValueChanged;
            _grid.HandleCreated += OnGridHandleCreated;
            owner.Disposed += (_, _) =>
            {
                _grid.CellValueChanged -= OnCellValueChanged;
                _grid.HandleCreated -= OnGridHandleCreated;
            };
        }

        /// <summary>The item of the last row, once a key cell of that row has been given a value.</summary>
        public event EventHandler<object> ItemAdding;

        /// <summary>While set, the grid only selects: no item is added.</summary>
        public bool IsSelectedModeOnly { get; set; }

        /// <summary>The value a key cell holds while it is empty, besides null and empty text.</summary>
        public object NullCellValue { get; set; }

        /// <summary>Lets the grid draw through a back buffer, so long lists scroll without flicker.</summary>
        public void Optimize()
        {
            typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(_grid, true, null);
        }

        /// <summary>The rows whose key cells are not all empty.</summary>
        public IEnumerable<DataGridViewRow> GetNotEmptyRows(IEnumerable<DataGridViewRow> rows) =>
            rows.Where(row => !row.IsNewRow && row.Cells.Cast<DataGridViewCell>().Where(_isKeyCell).Any(cell => !IsEmpty(cell.Value)));

        private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (IsSelectedModeOnly || e.RowIndex < 0 || e.RowIndex != LastItemRowIndex())
            {
                return;
            }
            var cell = _grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (!_isKeyCell(cell) || IsEmpty(cell.Value))
            {
                return;
            }
            // The row typed into is an item now, even when adding it is refused: the grid gets its next empty row either way, so
            // the refused item is not offered again each time its row is committed.
            try
            {
                ItemAdding?.Invoke(this, _grid.Rows[e.RowIndex].DataBoundItem);
            }
            finally
            {
                _addNewItem?.Invoke();
            }
        }

        /// <summary>A list that the grid shows first gets its empty last item, unless the grid only selects.</summary>
        private void OnGridHandleCreated(object sender, EventArgs e)
        {
            if (IsSelectedModeOnly || _grid.DataSource == null)
            {
                return;
            }
            var last = LastItemRowIndex();
            if (last < 0 || _grid.Rows[last].Cells.Cast<DataGridViewCell>().Where(_isKeyCell).Any(cell => !IsEmpty(cell.Value)))
            {
                _addNewItem?.Invoke();
            }
        }

        private int LastItemRowIndex() => _grid.Rows.Count - (_grid.AllowUserToAddRows ? 2 : 1);

        private bool IsEmpty(object value) =>
            value == null || value is DBNull || Equals(value, NullCellValue) || (value is string text && string.IsNullOrEmpty(text))
            || string.IsNullOrEmpty(value.ToString());
    }
}
