using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Выпадающий список свойств элемента, вынесенных в макрос: для каждого свойства можно задать имя, под которым
    /// оно видно в макросе. Правки пишутся прямо в элементы списка.
    /// </summary>
    public class ListPropertiesControl : UserControl
    {
        /// <summary>
        /// Свойство элемента и его отображаемое имя в макросе.
        /// </summary>
        [Serializable]
        public class Item : ICloneable
        {
            public Item(string name, string oldDisplayName, string newDisplayName)
            {
                Name = name;
                OldDisplayName = oldDisplayName;
                NewDisplayName = newDisplayName;
            }

            /// <summary>
            /// Имя свойства.
            /// </summary>
            public string Name { get; }

            /// <summary>
            /// Исходное отображаемое имя свойства.
            /// </summary>
            public string OldDisplayName { get; }

            /// <summary>
            /// Отображаемое имя свойства в макросе.
            /// </summary>
            public string NewDisplayName { get; set; }

            /// <summary>
            /// Менялось ли имя в последнем открытии списка.
            /// </summary>
            [field: NonSerialized]
            public bool IsModified { get; set; }

            public override string ToString() => NewDisplayName;

            /// <summary>
            /// Копия элемента, чтобы имя в копии правилось отдельно от исходного.
            /// </summary>
            public object Clone() => MemberwiseClone();
        }

        private readonly List<Item> _items;
        private readonly DataGridView _grid;

        public ListPropertiesControl(List<Item> items)
        {
            _items = items ?? throw new ArgumentNullException(nameof(items));
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                ColumnHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                BackgroundColor = SystemColors.Window
            };
            _grid.Columns.Add(new DataGridViewTextBoxColumn { ReadOnly = true });
            _grid.Columns.Add(new DataGridViewTextBoxColumn());
            foreach (var item in items)
            {
                item.IsModified = false;
                _grid.Rows.Add(item.OldDisplayName, item.NewDisplayName);
            }
            _grid.CellEndEdit += OnCellEndEdit;
            _grid.KeyDown += OnGridKeyDown;
            Controls.Add(_grid);
            Size = new Size(300, Math.Min(300, (items.Count + 1) * _grid.RowTemplate.Height));
        }

        private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var item = _items[e.RowIndex];
            var value = Convert.ToString(_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
            // An empty name gives the property back its own name.
            if (string.IsNullOrWhiteSpace(value))
                value = item.OldDisplayName;
            if (string.Equals(value, item.NewDisplayName, StringComparison.CurrentCulture))
                return;
            item.NewDisplayName = value;
            item.IsModified = true;
        }

        private void OnGridKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && !_grid.IsCurrentCellInEditMode)
                (Tag as IWindowsFormsEditorService)?.CloseDropDown();
        }
    }
}
