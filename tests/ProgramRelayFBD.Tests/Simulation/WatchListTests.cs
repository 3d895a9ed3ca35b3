using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;
using Xunit;

namespace ProgramRelayFBD.Tests.Simulation
{
    /// <summary>
    /// The simulator's watch list, as the watch panel shows it: the grid paints its column headers and the row the user
    /// picks a variable in, though the handler that styles the value cells reads the painted cell's row as a data row.
    /// </summary>
    public class WatchListTests
    {
        [Fact]
        public void WatchList_PaintsItsHeadersAndRows()
        {
            var viewModel = new VariablesWatchViewModel();
            viewModel.AddNewVariableViewModel();
            using var view = new VariablesWatchView(viewModel, new DataGridViewColumn[]
            {
                new DataGridViewTextBoxColumn { HeaderText = "Value", DataPropertyName = nameof(VariableViewModel.Value) },
            })
            {
                Size = new Size(300, 100)
            };
            var grid = view.Controls[0];
            using var bitmap = new Bitmap(view.Width, view.Height);
            using var graphics = Graphics.FromImage(bitmap);
            var paint = typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic)!;

            var error = Record.Exception(() => paint.Invoke(grid, new object[] { new PaintEventArgs(graphics, new Rectangle(Point.Empty, view.Size)) }));

            Assert.Null(error);
        }
    }
}
