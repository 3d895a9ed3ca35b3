/*
 * Column header cell that draws a three-state check box centred over the normal header painting
 * and toggles it on click. CheckState holds true for checked, false for unchecked and null for
 * mixed. Setting it from code only repaints the cell, while a click flips it and raises
 * SelectionHeaderChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class CustomDataGridViewCheckBoxColumnHeaderCell : DataGridViewColumnHeaderCell, ISelectionHeaderView
    {
        private bool? _checkState;

        public bool? CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        public event EventHandler SelectionHeaderChanged;

        public CustomDataGridViewCheckBoxColumnHeaderCell()
        {
            _checkState = false;
        }

        protected override void OnClick(DataGridViewCellEventArgs e)
        {
            // Ending the edit in progress first commits a pending cell value before listeners
            // react to the header change.
            DataGridView.EndEdit();

            // A mixed (null) state counts as unchecked here, so a click from mixed always gives
            // checked.
            var newValue = !_checkState.GetValueOrDefault();
            _checkState = newValue;

            // The event comes only from clicks, never from the CheckState setter, so code that
            // sets the state does not notify listeners.
            SelectionHeaderChanged?.Invoke(this, EventArgs.Empty);
            DataGridView.InvalidateColumn(ColumnIndex);
        }

        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
            OnClick(e);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, 
            object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            // 13 is used as the box's width and height; for a 100 by 23 header at (0,0) the box is
            // drawn at (43, 5).
            var checkBoxX = cellBounds.X + (cellBounds.Width - 13)/2;
            var checkBoxY = cellBounds.Y + (cellBounds.Height - 13)/2;

            CheckBoxRenderer.DrawCheckBox(graphics, new Point(checkBoxX, checkBoxY), _checkState == true ? CheckBoxState.CheckedNormal : (_checkState == false ? CheckBoxState.UncheckedNormal : CheckBoxState.MixedNormal));
        }
    }
}
