/*
 * Sorts list view items by an integer column, largest first, breaking ties by ordinal text.
 */
using System.Collections;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    internal class ListViewComparer : IComparer
    {
        private readonly int _colIndex;

        public ListViewComparer(int colIndex)
        {
            _colIndex = colIndex;
        }

        public int Compare(object x, object y)
        {
            if (!(x is ListViewItem lvx && y is ListViewItem lvy))
                return 0;

            // Each cell must parse as an int or Compare throws. For x=3, y=7 the result is 4,
            // which places x after y.
            var i = int.Parse(lvy.SubItems[_colIndex].Text);
            var j = int.Parse(lvx.SubItems[_colIndex].Text);

            if (j == i)
                return string.CompareOrdinal(lvx.Text, lvy.Text);

            return i - j;
        }
    }
}
