using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable
{
    /// <summary>
    /// Suggests values while one row of a property grid is edited: under the row's text box it lists
    /// up to a given number of the source's values that contain the typed text; a click or Enter on a
    /// hint puts it into the property.
    /// </summary>
    public sealed class PropertyGridSuggestComponent
    {
        private readonly int _suggestCount;
        private readonly IValueSource _source;
        private readonly ListBox _hints = new ListBox { Visible = false, TabStop = false, IntegralHeight = false };
        private PropertyGrid _grid;
        private string _descriptorName;
        private TextBox _editor;

        public PropertyGridSuggestComponent(int suggestCount, IValueSource source)
        {
            _suggestCount = suggestCount;
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _hints.Click += (_, _) => AcceptHint();
            _hints.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    AcceptHint();
                else if (e.KeyCode == Keys.Escape)
                    HideHints();
            };
        }

        /// <summary>
        /// Hints follow the editing of the row whose property descriptor has the given name.
        /// </summary>
        public void SubscribeToRowByMemberDescriptorName(string name, PropertyGrid grid)
        {
            _descriptorName = name;
            _grid = grid ?? throw new ArgumentNullException(nameof(grid));
            grid.SelectedGridItemChanged += (_, _) =>
            {
                HideHints();
                AttachEditor();
            };
        }

        public void HideHints()
        {
            _hints.Visible = false;
        }

        private bool IsWatchedRowSelected => _grid?.SelectedGridItem?.PropertyDescriptor?.Name == _descriptorName;

        /// <summary>
        /// The grid edits every row in the same text box, so it is taken once and hints are shown
        /// only while the watched row is selected.
        /// </summary>
        private void AttachEditor()
        {
            if (_editor != null || !IsWatchedRowSelected)
                return;
            _editor = FindTextBox(_grid);
            if (_editor == null)
                return;
            _editor.TextChanged += (_, _) => ShowHints();
            _editor.KeyDown += (_, e) =>
            {
                if (e.KeyCode == Keys.Down && _hints.Visible)
                {
                    _hints.Focus();
                    _hints.SelectedIndex = 0;
                }
            };
            _editor.Leave += (_, _) =>
            {
                if (!_hints.Focused)
                    HideHints();
            };
        }

        private void ShowHints()
        {
            var host = _grid.FindForm() ?? (Control)_grid.Parent;
            if (!IsWatchedRowSelected || host == null)
            {
                HideHints();
                return;
            }

            var text = _editor.Text ?? string.Empty;
            var matches = _source.GetAll()
                .Where(item => item != null && item != text && item.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(_suggestCount)
                .ToArray();
            if (matches.Length == 0)
            {
                HideHints();
                return;
            }

            _hints.Items.Clear();
            _hints.Items.AddRange(matches.Cast<object>().ToArray());
            if (_hints.Parent != host)
                host.Controls.Add(_hints);
            _hints.Bounds = new Rectangle(host.PointToClient(_editor.PointToScreen(new Point(0, _editor.Height))),
                new Size(_editor.Width, _hints.ItemHeight * matches.Length + 4));
            _hints.BringToFront();
            _hints.Visible = true;
        }

        private void AcceptHint()
        {
            if (_hints.SelectedItem is string value && IsWatchedRowSelected)
            {
                var item = _grid.SelectedGridItem;
                item.PropertyDescriptor.SetValue(_grid.SelectedObject, value);
                _grid.Refresh();
            }

            HideHints();
        }

        private static TextBox FindTextBox(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is TextBox textBox)
                    return textBox;
                var found = FindTextBox(child);
                if (found != null)
                    return found;
            }

            return null;
        }
    }
}
