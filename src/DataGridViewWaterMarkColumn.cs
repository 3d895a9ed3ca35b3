/*
 * A text column whose cell template is a watermark cell; WatermarkText reads and writes the
 * placeholder on that template, from which the grid clones new cells.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    internal sealed class DataGridViewWatermarkColumn : DataGridViewTextBoxColumn
    {
        public DataGridViewWatermarkColumn()
        {
        }

        public DataGridViewWatermarkColumn(Font font)
        {
            CellTemplate = new DataGridViewWatermarkCell(font);
        }

        public string WatermarkText
        {
            get { return ((DataGridViewWatermarkCell)CellTemplate).WatermarkText; }
            set
            {
                var cell = (DataGridViewWatermarkCell)CellTemplate;

                // A text equal under the current culture leaves the template untouched.
                if (string.Equals(cell.WatermarkText, value, StringComparison.CurrentCulture))
                    return;

                cell.WatermarkText = value;
            }
        }
    }
}
