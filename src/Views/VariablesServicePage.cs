/*
 * Shows the variables of a view model in a two-column tree list and keeps the tree selection in
 * step with the view model's SelectedVariableDescription. When the user selects a node,
 * OnTreeListItemNotify sets SelectedVariable, which raises SelectedVariableChanged. The data
 * binding then writes the value to the view model. In the other direction, the binding sets
 * SelectedVariable, which selects the matching node. While the setter changes node selection,
 * _syncingSelection makes the notify handler ignore the events it causes. Most other page members
 * return fixed values.
 */
using ProgramRelayFBD.MVP;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Properties;
using System.ComponentModel;

namespace ProgramRelayFBD.Views
{
    public class VariablesServicePage : UserControl, IVariablesTablePage
    {
        private readonly IVariableCollectionViewModel _viewModel;
        private NTreeList nTreeList1;
        private string _title;
        private IContainer components;
        /// <summary>
        /// True only while the SelectedVariable setter is changing node selection, so
        /// OnTreeListItemNotify does not call back into the setter.
        /// </summary>
        private bool _syncingSelection;

        public event EventHandler SelectedVariableChanged;

        /// <summary>
        /// The empty accessors discard subscribers, and this event is never raised.
        /// </summary>
        public event EventHandler EnterPressed
        {
            add { }
            remove { }
        }

        public event EventHandler<ActionEventArgs<IVariableDescriptor>> ContextMenuShow
        {
            add { }
            remove { }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        /// <summary>
        /// WinForms binding listens for the SelectedVariableChanged event to learn that this
        /// property has changed.
        /// </summary>
        [Bindable(true, BindingDirection.TwoWay)]
        public VariableInfoBaseDecorator SelectedVariable
        {
            get
            {
                // With multi-selection, only the first selected node counts.
                var result = nTreeList1.SelectedNodes.FirstOrDefault();
                if (result == null)
                {
                    // The getter never returns null; with no usable selection it returns
                    // EmptyVariableDecorator.Instance.
                    return EmptyVariableDecorator.Instance;
                }
                return result.Tag as VariableInfoBaseDecorator ?? EmptyVariableDecorator.Instance;
            }
            set
            {
                // The node is found by object identity of its Tag, not by equality.
                var result = nTreeList1.Nodes
                    .GetAllTreeNodes().FirstOrDefault(item => ReferenceEquals(item.Tag, value));
                // If no node matches, or the node is already selected, the selection is left as it
                // is.
                if (result != null && !result.Selected)
                {
                    _syncingSelection = true;
                    try
                    {
                        // ToList takes a snapshot first, because deselecting nodes changes which
                        // ones the Where returns.
                        foreach (var node in nTreeList1.Nodes.GetAllTreeNodes().Where(item => item.Selected).ToList())
                        {
                            node.Selected = false;
                        }
                        result.Selected = true;
                    }
                    finally
                    {
                        _syncingSelection = false;
                    }
                }
                // Raised on every set, including when nothing changed, so the binding always
                // writes the value back.
                SelectedVariableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public VariablesServicePage()
        {
            InitializeComponent();
            // Column 0 and column 1; the view model's node builder receives this column array.
            nTreeList1.Columns.AddRange(new[] 
            {
                new NTreeListColumn{ Header = {Text = Resources.String170}},
                new NTreeListColumn{ Header = {Text =  Resources.String195}}
            });
        }

        internal VariablesServicePage(
            IVariableCollectionViewModel viewModel) : this()
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            // Owns the BindingSource created below, so Dispose releases it.
            components = new Container();
            nTreeList1.NotesStyle = TreeListNodeNotesStyle.Popup;
            nTreeList1.Nodes.AddRange(viewModel.GetTreeNodes(nTreeList1.Columns.ToArray()).ToArray());
            nTreeList1.SelectionMode = ItemSelectionMode.ExtendedMultiSimple;

            // The collection initializer calls BindingSource.Add, so the view model becomes the
            // source's only item.
            var source = new BindingSource(components) { viewModel };
            // Binds SelectedVariable to the view model's SelectedVariableDescription, with
            // formatting off, and writes back on every change.
            DataBindings.Add(BaseViewModel.GetPropertyName<
                VariableInfoBaseDecorator>(() => SelectedVariable), source, nameof(viewModel.SelectedVariableDescription), false, DataSourceUpdateMode.OnPropertyChanged);
            nTreeList1.ItemNotify += OnTreeListItemNotify;
        }

        private void OnTreeListItemNotify(object sender, NLightUIItemNotifyData data)
        {
            if (_syncingSelection)
            {
                return;
            }
            if (data.NotifyCode == NLightUINotifyCode.SelectionChanged)
            {
                // A node whose Tag is not a decorator yields null here.
                SelectedVariable = data.Sender.Tag as VariableInfoBaseDecorator;
            }
        }

        /// <summary>
        /// Selects through the view model rather than the tree, matching the decorator whose
        /// InfoVariable equals the argument. If none matches, nothing changes.
        /// </summary>
        public void SetCurrentVariable(BaseVariableInfo variableInfo)
        {
            if(variableInfo == null)
            {
                return;
            }
            var result = _viewModel.GetVariableDecorators().
                FirstOrDefault(item => Equals(item.InfoVariable, variableInfo));
            if (result != null)
            {
                _viewModel.SelectedVariableDescription = result;
            }
        }

        public bool ContainsVariable(Guid variableInfoUId)
        {
            // Guid.Empty is never reported as contained, and no search is made for it.
            if(variableInfoUId == default(Guid))
            {
                return false;
            }
            return _viewModel.GetVariableDecorators().
                Any(item => Equals(item.InfoVariable.UniqueId, variableInfoUId));
        }

        public VariableInfoBaseDecorator SelectedVariableDecorator => _viewModel.SelectedVariableDescription;

        /// <summary>
        /// The page offers no context menu commands and no data grid, and its closing and OK checks
        /// always pass.
        /// </summary>
        public NCommand[] GetContextMenuCommands()
        {
            return new NCommand[0];
        }

        public string GetTitleOwnerWindow()
        {
            return Resources.String548;
        }

        public DataGridView GetDataGrid()
        {
            return null;
        }

        public bool OnClosing()
        {
            return true;
        }

        public bool OnOk()
        {
            return true;
        }

        public void OnActivated() { }

        public bool IsErrorsExists()
        {
            return false;
        }

        public VariablesPageConfig GetCurrentPageConfig()
        {
            return null;
        }

        /// <summary>
        /// Disposing components also disposes the BindingSource that holds the view model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.nTreeList1 = new Nevron.UI.WinForm.Controls.NTreeList();
            this.SuspendLayout();
            // 
            // nTreeList1
            // 
            this.nTreeList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nTreeList1.Location = new System.Drawing.Point(0, 0);
            this.nTreeList1.Name = "nTreeList1";
            this.nTreeList1.ShowRowHeader = false;
            this.nTreeList1.Size = new System.Drawing.Size(695, 378);
            this.nTreeList1.TabIndex = 0;
            this.nTreeList1.Text = "nTreeList1";
            // 
            // SelectVariablePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nTreeList1);
            this.Name = "SelectVariablePage";
            this.Size = new System.Drawing.Size(695, 378);
            this.ResumeLayout(false);

        }

        #endregion Component Designer generated code
    }
}
