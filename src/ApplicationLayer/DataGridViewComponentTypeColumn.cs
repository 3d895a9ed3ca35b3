/*
 * Builds an image column of component-type cells that sorts automatically and keeps a fixed width
 * of 30 pixels.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	using System.Windows.Forms;

	internal sealed class DataGridViewComponentTypeColumn : DataGridViewImageColumn
	{
		#region Constructors

		public DataGridViewComponentTypeColumn()
		{
			CellTemplate = new DataGridViewComponentTypeCell();
			SortMode = DataGridViewColumnSortMode.Automatic;
			AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			Width = 30;
		}

		#endregion
	}
}
