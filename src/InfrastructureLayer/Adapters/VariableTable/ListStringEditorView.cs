/*
 * User control that hosts the enum-value grid inside the property-grid drop-down. The presenter
 * constructor adds the presenter's columns and gives AddNewRowBehavior a cell filter for the Value
 * column, with AddNewItem as its add action. It binds the rows through a BindingSource held in
 * components and cancels row deletion while IsLastRow is true. GetData returns the bound items of
 * the rows the behavior reports as not empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Behaviors;
using Owen.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public partial class ListStringEditorView : UserControl
    {
        private readonly AddNewRowBehavior _addNewRowBehavior;
        /// <summary>
        /// Builds only the designer layout; _addNewRowBehavior stays null, so GetData needs the
        /// presenter constructor.
        /// </summary>
        public ListStringEditorView()
        {
            InitializeComponent();
        }

        internal ListStringEditorView(ListStringEditorPresenter presenter)
          : this()
        {
            this.components = new ContainerThatFirstClearBindings(this);
            // Turned off so that only the presenter's columns appear.
            nDataGridView.AutoGenerateColumns = false;
            foreach (DataGridViewColumn column in presenter.GetColumns().Cast<DataGridViewColumn>())
            {
                nDataGridView.Columns.Add(column);
            }
            _addNewRowBehavior = new AddNewRowBehavior(this, nDataGridView, new Func<DataGridViewCell, bool>(cell =>
            {
                return presenter.IsPropertyValue(cell.OwningColumn.DataPropertyName);
            }), presenter.AddNewItem) { NullCellValue = null };
            _addNewRowBehavior.Optimize();
            nDataGridView.DataSource = new BindingSource(components)
            {
                DataSource = presenter.SourceList,
            };
            nDataGridView.UserDeletingRow += (_, args) =>
            {
                if (!presenter.IsLastRow())
                {
                    return;
                }
                args.Cancel = true;
            };
        }

        internal IEnumerable GetData()
        {
            return _addNewRowBehavior.GetNotEmptyRows(nDataGridView.Rows.Cast<DataGridViewRow>()).Select(item => item.DataBoundItem);
        }
    }
}
