// Stand-in for the maker's controls (Owen.ExternalInterfaces): a tree view that hints where a dragged item goes, a binding that knows the errors of its source, a panel that holds a view under its toolbar, and a grid column of variables.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Settings;
using Owen.ProgrammableRelay;

namespace Owen.ExternalInterfaces
{
    /// <summary>A tree view whose items can be dragged; while something is dragged over it, the node under the cursor is selected as a hint.</summary>
    public class TreeViewDragDrop : NTreeViewEx
    {
        public bool ShowDragDropHints { get; set; }

        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            if (ShowDragDropHints)
            {
                var node = GetNodeAt(PointToClient(new Point(drgevent.X, drgevent.Y)));
                if (node != null)
                {
                    ((TreeView)this).SelectedNode = node;
                }
            }
        }
    }

    /// <summary>A binding whose data source tells the errors of its properties.</summary>
    public class BindingEx : Binding
    {
        public BindingEx(string propertyName, object dataSource, string dataMember, IDataErrorInfo errorInfo)
            : base(propertyName, dataSource, dataMember, true, DataSourceUpdateMode.OnPropertyChanged)
        {
            ErrorInfo = errorInfo;
        }

        public BindingEx(string propertyName, object dataSource, string dataMember, IDataErrorInfo errorInfo,
            bool formattingEnabled, DataSourceUpdateMode dataSourceUpdateMode)
            : base(propertyName, dataSource, dataMember, formattingEnabled, dataSourceUpdateMode)
        {
            ErrorInfo = errorInfo;
        }

        public IDataErrorInfo ErrorInfo { get; }

        /// <summary>The error the data source reports for the bound property, or an empty text.</summary>
        public string Error => ErrorInfo?[BindingMemberInfo.BindingField] ?? string.Empty;
    }

    /// <summary>A grid column whose cells show the variable of their row; a double click on a cell picks another.</summary>
    public class VariableDescriptorColumn : DataGridViewColumn
    {
        public VariableDescriptorColumn(ILabelButtonEditingPresenterFactory presenterFactory)
            : base(new VariableDescriptorCell())
        {
            PresenterFactory = presenterFactory;
            // The variable is picked, not typed.
            ReadOnly = true;
        }

        public ILabelButtonEditingPresenterFactory PresenterFactory { get; }
    }

    /// <summary>A cell that shows the name of a variable.</summary>
    public class VariableDescriptorCell : DataGridViewTextBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return value is IVariableDescriptor variable ? variable.NameVariable : value?.ToString() ?? string.Empty;
        }

        /// <summary>Lets the user pick the variable of the row through the column's presenter; the cell takes the one picked.</summary>
        protected override void OnDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnDoubleClick(e);
            if (OwningColumn is not VariableDescriptorColumn column || DataGridView.Rows[e.RowIndex].DataBoundItem is not { } item)
                return;
            var presenter = column.PresenterFactory.Create(item);
            presenter.DataBoundItem = item;
            var value = presenter.Value;
            presenter.SelectNewValue();
            if (!ReferenceEquals(presenter.Value, value))
                DataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = presenter.Value;
        }
    }
}
