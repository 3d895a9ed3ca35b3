// Stand-in for the UI suite's WinForms controls (Nevron.UI.WinForm.Controls): each derives from the matching Windows Forms control.
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Nevron.UI;

namespace Nevron.UI.WinForm.Controls
{
    /// <summary>A form with a palette.</summary>
    public class NForm : Form
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public NPalette Palette { get; } = new NPalette();

        /// <summary>Whether the form shows its system menu (with the caption's icon).</summary>
        public bool SystemMenu
        {
            get => ShowIcon;
            set => ShowIcon = value;
        }

        /// <summary>Whether the caption shows the form's icon.</summary>
        public bool ShowCaptionImage
        {
            get => ShowIcon;
            set => ShowIcon = value;
        }

        /// <summary>Whether the caption has its buttons (close among them).</summary>
        public bool CloseButton
        {
            get => ControlBox;
            set => ControlBox = value;
        }
    }

    /// <summary>A push button with a palette and button settings.</summary>
    public class NButton : Button
    {
        public NButton()
        {
            ButtonProperties.TooltipInfo.AttachTo(this);
        }

        public NPalette Palette { get; } = new NPalette();
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();

        /// <summary>The text of the button's tooltip.</summary>
        public string ToolTipText
        {
            get => ButtonProperties.TooltipInfo.ContentText;
            set => ButtonProperties.TooltipInfo.ContentText = value;
        }

        /// <summary>Whether the button shows itself selected; it takes the focus when it is clicked either way, as the time panel's drag needs.</summary>
        public bool Selectable { get; set; } = true;
    }

    /// <summary>A check box with a palette.</summary>
    public class NCheckBox : CheckBox
    {
        public NPalette Palette { get; set; } = new NPalette();
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
    }

    /// <summary>A text box with a palette.</summary>
    public class NTextBox : TextBox
    {
        public NPalette Palette { get; } = new NPalette();
        public NBorder Border { get; } = new NBorder();

        /// <summary>The message shown for a wrong entry when DisplayErrorMessage is on.</summary>
        public string ErrorMessage { get; set; }

        public bool DisplayErrorMessage { get; set; }
    }

    /// <summary>A combo box with a palette and list settings.</summary>
    public class NComboBox : ComboBox
    {
        public NComboBox()
        {
            Items = new NListBoxItemCollection(base.Items);
            // A list to choose from, as the program uses it (a text is typed only where it makes a combo editable): Mono's editable combo box drops its selection when Return is pressed in it.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>The items, added as any objects or sequences of them.</summary>
        public new NListBoxItemCollection Items { get; }

        /// <summary>The selected item; for a list box item with a tag, the value it stands for (its tag).</summary>
        public new object SelectedItem
        {
            get => base.SelectedItem is NListBoxItem { Tag: { } tag } ? tag : base.SelectedItem;
            set => base.SelectedItem = value;
        }

        /// <summary>The position of the selected item; a position outside the list (e.g. before it is filled) is ignored.</summary>
        public new int SelectedIndex
        {
            get => base.SelectedIndex;
            set
            {
                if (value >= -1 && value < base.Items.Count)
                    base.SelectedIndex = value;
            }
        }

        public NPalette Palette { get; } = new NPalette();
        public NListProperties ListProperties { get; } = new NListProperties();
        public NButtonProperties ButtonProperties { get; } = new NButtonProperties();
    }

    /// <summary>The items of a combo box; an item added as a list box item is read back as one.</summary>
    public class NListBoxItemCollection : IList
    {
        private readonly ComboBox.ObjectCollection _items;

        internal NListBoxItemCollection(ComboBox.ObjectCollection items)
        {
            _items = items;
        }

        public NListBoxItem this[int index] => (NListBoxItem)_items[index];

        object IList.this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public int Count => _items.Count;

        public int Add(object item) => _items.Add(item);

        public void AddRange(IEnumerable items) => _items.AddRange(items.Cast<object>().ToArray());

        public void Clear() => _items.Clear();

        public bool Contains(object item) => _items.Contains(item);

        public int IndexOf(object item) => _items.IndexOf(item);

        public void Insert(int index, object item) => _items.Insert(index, item);

        public void Remove(object item) => _items.Remove(item);

        public void RemoveAt(int index) => _items.RemoveAt(index);

        public IEnumerator GetEnumerator() => _items.GetEnumerator();

        bool IList.IsReadOnly => false;

        bool IList.IsFixedSize => false;

        object ICollection.SyncRoot => ((ICollection)_items).SyncRoot;

        bool ICollection.IsSynchronized => false;

        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
    }

    /// <summary>A numeric up-down box with a palette.</summary>
    public class NNumericUpDown : NumericUpDown
    {
        public NPalette Palette { get; } = new NPalette();
    }

    /// <summary>A date and time picker with a palette.</summary>
    public class NDateTimePicker : DateTimePicker
    {
        public NPalette Palette { get; } = new NPalette();
    }

    /// <summary>A panel with a palette, fill and border.</summary>
    public class NUIPanel : Panel
    {
        public NUIPanel()
        {
            TooltipInfo.AttachTo(this);
        }

        public NPalette Palette { get; } = new NPalette();
        public NTooltipInfo TooltipInfo { get; } = new NTooltipInfo();
        public NFillInfo FillInfo { get; } = new NFillInfo();
        public NBorder Border { get; } = new NBorder();
    }

    /// <summary>The look of a group box's frame.</summary>
    public enum GroupBoxStyle
    {
        Normal
    }

    /// <summary>A group box with a palette.</summary>
    public class NGroupBox : GroupBox
    {
        public NPalette Palette { get; } = new NPalette();
        public GroupBoxStyle Style { get; set; }
    }

    /// <summary>A splitter with a palette.</summary>
    public class NSplitter : Splitter
    {
        public NPalette Palette { get; } = new NPalette();
    }

    /// <summary>A tab control with a palette.</summary>
    public class NTabControl : TabControl
    {
        public NTabControl()
        {
            SelectedIndexChanged += (_, _) => SelectedTabChanged?.Invoke(this, EventArgs.Empty);
        }

        public NPalette Palette { get; } = new NPalette();
        public bool Selectable { get; set; } = true;

        /// <summary>Room between the tab strip and the pages, on each side.</summary>
        public new Padding Padding { get; set; }

        /// <summary>The selected page.</summary>
        public new NTabPage SelectedTab
        {
            get => base.SelectedTab as NTabPage;
            set => base.SelectedTab = value;
        }

        public event EventHandler SelectedTabChanged;
    }

    /// <summary>A page of a tab control.</summary>
    public class NTabPage : TabPage
    {
    }

    /// <summary>A list view with a palette.</summary>
    public class NListView : ListView
    {
        public NPalette Palette { get; } = new NPalette();

        /// <summary>The back colour of every other row (empty: the rows look alike).</summary>
        public Color AlternateRowColorBackColor { get; set; }
    }

    /// <summary>A list box with a border whose items may carry tags.</summary>
    public class NListBox : ListBox
    {
        public NBorder Border { get; } = new NBorder();
        public bool ColumnOnLeft { get; set; } = true;

        /// <summary>The tag of the selected item when it is a list box item; a plain item stands for itself.</summary>
        public object SelectedItemTag => SelectedItem is NListBoxItem item ? item.Tag : SelectedItem;
    }

    /// <summary>A data grid view with a palette. It paints its header cells itself: CellPainting is raised for the data cells.</summary>
    public class NDataGridView : DataGridView
    {
        public NPalette Palette { get; set; } = new NPalette();

        /// <summary>
        /// A column made for a property of the bound list is named after the property, as the framework's grid names it
        /// (Mono's grid names it after the property's display name, which stays its header).
        /// </summary>
        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            var column = e.Column;
            if (column.IsDataBound && column.Name == column.HeaderText && column.Name != column.DataPropertyName)
            {
                var header = column.HeaderText;
                column.Name = column.DataPropertyName;
                column.HeaderText = header;
            }
            // A combo box column's cells take their chosen text back to the item's value, as the framework's cells do.
            if (column is DataGridViewComboBoxColumn { CellTemplate: DataGridViewComboBoxCell template } && template.GetType() == typeof(DataGridViewComboBoxCell))
            {
                var cell = new NDataGridViewComboBoxCell(template);
                column.CellTemplate = cell;
                // Mono's cell collection inserts through its indexer, so a row's cell is taken out and put in again.
                foreach (DataGridViewRow row in Rows)
                {
                    row.Cells.RemoveAt(column.Index);
                    row.Cells.Insert(column.Index, (DataGridViewCell)cell.Clone());
                }
            }
            base.OnColumnAdded(e);
        }

        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                base.OnCellPainting(e);
        }

        /// <summary>
        /// A row that code takes out of a grid bound to a binding source takes its item out of the
        /// list too, as the framework's grid does (Mono's grid only drops the row); once the
        /// removal is done, the rows are read again from the list.
        /// </summary>
        protected override void OnRowsRemoved(DataGridViewRowsRemovedEventArgs e)
        {
            // Rows that a reset of the list clears go all at once and leave none.
            if (e.RowCount == 1 && Rows.Count > 0 && DataSource is BindingSource source
                && source.Count > Rows.Cast<DataGridViewRow>().Count(row => !row.IsNewRow))
            {
                var item = source[e.RowIndex];
                BeginInvoke(new Action(() =>
                {
                    source.RaiseListChangedEvents = false;
                    source.Remove(item);
                    source.RaiseListChangedEvents = true;
                    source.ResetBindings(false);
                }));
            }
            base.OnRowsRemoved(e);
        }

        /// <summary>
        /// Shows a combo box cell's value as the display member of its column's matching item, as
        /// the framework's grid does (Mono's grid shows the value's own text).
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.FormattingApplied || e.RowIndex < 0 || e.ColumnIndex < 0 || e.Value == null
                || Columns[e.ColumnIndex] is not DataGridViewComboBoxColumn { DataSource: IList items } column
                || string.IsNullOrEmpty(column.DisplayMember) || string.IsNullOrEmpty(column.ValueMember))
                return;

            foreach (var item in items)
            {
                var properties = TypeDescriptor.GetProperties(item);
                if (Equals(properties[column.ValueMember]?.GetValue(item), e.Value))
                {
                    e.Value = properties[column.DisplayMember]?.GetValue(item);
                    e.FormattingApplied = true;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// A combo box cell that takes the chosen text back to the value member of its item, as the framework's cell does
    /// (Mono's cell converts the text itself to the value's type, so an item whose text is not its value's name is lost).
    /// </summary>
    public class NDataGridViewComboBoxCell : DataGridViewComboBoxCell
    {
        public NDataGridViewComboBoxCell()
        {
        }

        internal NDataGridViewComboBoxCell(DataGridViewComboBoxCell template)
        {
            Items.AddRange(template.Items.Cast<object>().ToArray());
            DataSource = template.DataSource;
            DisplayMember = template.DisplayMember;
            ValueMember = template.ValueMember;
            FlatStyle = template.FlatStyle;
            DisplayStyle = template.DisplayStyle;
            Style = template.Style;
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            if (DataSource is IList items && !string.IsNullOrEmpty(DisplayMember) && !string.IsNullOrEmpty(ValueMember))
            {
                foreach (var item in items)
                {
                    var properties = TypeDescriptor.GetProperties(item);
                    if (Equals(properties[DisplayMember]?.GetValue(item), formattedValue))
                        return properties[ValueMember]?.GetValue(item);
                }
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }
    }

    /// <summary>A horizontal line that separates parts of a form.</summary>
    public class NLineControl : Control
    {
        public NPalette Palette { get; } = new NPalette();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var y = Height / 2;
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, y, Width, y);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, y + 1, Width, y + 1);
        }
    }
}
