/*
 * A DataGridView text cell that paints a gray placeholder text, in its own font, when its stored
 * value is null or empty. The placeholder is drawn only at paint time by swapping the formatted
 * value passed to the base painter, so the cell's real value stays empty.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    internal sealed class DataGridViewWatermarkCell : DataGridViewTextBoxCell
    {
        private string _watermarkText;
        private Font _waterMarkFont;

        public string WatermarkText
        {
            get { return _watermarkText; }
            set { _watermarkText = value; }
        }

        public DataGridViewWatermarkCell()
        {
        }

        public DataGridViewWatermarkCell(Font waterMarkFont)
        {
            _waterMarkFont = waterMarkFont;
        }

        /// <summary>
        /// DataGridView builds new cells by cloning the column's cell template, so the watermark
        /// text and font must be copied here or cells made from the template would lose them.
        /// </summary>
        public override object Clone()
        {
            var cell = (DataGridViewWatermarkCell)base.Clone();
            cell._watermarkText = _watermarkText;
            cell._waterMarkFont = _waterMarkFont;
            return cell;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            object cellValue = GetValue(rowIndex);

            // Skipped at design time and while this cell is being edited; the RowIndex test comes
            // first so IsInEditMode is read only for a cell that has a row.
            if ((OwningColumn.Site == null || !OwningColumn.Site.DesignMode)
                && (RowIndex < 0 || !IsInEditMode)
                && !string.IsNullOrEmpty(_watermarkText)
                && (cellValue == null || string.IsNullOrEmpty(cellValue.ToString())))
            {
                cellStyle.Font = _waterMarkFont;
                cellStyle.ForeColor = Color.Gray;
                formattedValue = _watermarkText;
            }

            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
        }
    }
}
