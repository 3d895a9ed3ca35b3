/*
 * Shows category names with their item counts, ordered by count, and exposes the selected names as
 * a bindable list. CalculateCategories replaces every row from Category values. The sorter
 * installed in the constructor keeps each refill ordered by the quantity column. Each item
 * selection change raises SelectedCategoriesChanged, and resizing keeps the two columns filling
 * the list's width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    [DefaultBindingProperty(nameof(SelectedCategories))]
    public partial class CategoryFilterView : UserControl
    {
        public CategoryFilterView()
            : this(Properties.Resources.Category)
        {
        }

        public CategoryFilterView(string categoryName)
        {
            InitializeComponent();

            // The quantity column's index matches the sub-item CreateItems adds, so rows sort by
            // count, largest first.
            categoryListView.ListViewItemSorter = new ListViewComparer(quantityHeader.Index);
            categoryGroupBox.Text = categoryName;
        }

        public List<string> SelectedCategories
        {
            get
            {
                return categoryListView.SelectedItems.Cast<ListViewItem>()
                    .Select(l => l.Text).ToList();
            }

            // Selection is matched by exact text. Names missing from value become deselected, and
            // value must not be null while the list has items. Each item whose state changes fires
            // ItemSelectionChanged.
            set
            {
                foreach (ListViewItem item in categoryListView.Items)
                {
                    item.Selected = value.Contains(item.Text);
                }
            }
        }

        public event EventHandler SelectedCategoriesChanged;

        /// <summary>
        /// Clearing drops the previous selection, so callers must reapply SelectedCategories after
        /// a refill.
        /// </summary>
        public void CalculateCategories(IEnumerable<Category> categories)
        {
            categoryListView.Items.Clear();
            categoryListView.Items.AddRange(CreateItems(categories));
        }

        private static ListViewItem[] CreateItems(IEnumerable<Category> categories)
        {
            var items = new List<ListViewItem>();

            foreach (var category in categories)
            {
                var item = new ListViewItem(category.Name);
                var sub = new ListViewItem.ListViewSubItem(item, category.Quantity.ToString());
                item.SubItems.Add(sub);

                items.Add(item);
            }

            return items.ToArray();
        }

        private void categoryListView_Resize(object sender, EventArgs e)
        {
            // Below 150 pixels the count column is hidden. For example, width 120 gives 0 and 120,
            // while width 300 gives 50 and 250.
            quantityHeader.Width = categoryListView.Width < 150 ? 0 : 50;
            categoryHeader.Width = categoryListView.Width - quantityHeader.Width;
        }

        private void categoryListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            // WinForms raises ItemSelectionChanged per changed item, so moving a single selection
            // fires this twice. Sender is the inner list view.
            SelectedCategoriesChanged?.Invoke(sender, EventArgs.Empty);
        }

        public class Category
        {
            public string Name { get; set; }

            public int Quantity { get; set; }

            public Category(string name, int quantity)
            {
                Name = name;
                Quantity = quantity;
            }
        }
    }
}
