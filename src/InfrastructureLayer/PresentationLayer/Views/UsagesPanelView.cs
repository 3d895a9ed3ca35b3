/*
 * Hosts a usages tree and a status label and connects them to a presenter through data binding and
 * event forwarding. Setting Presenter releases the previous presenter, gives the new one the
 * tree's node collection and makes it the binding source. The presenter's StatusLineText and
 * PanelTitle then flow into the label and into the title of the enclosing docking panel. Tree
 * double clicks, mouse moves and key presses are passed to the presenter.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Nevron.UI.WinForm.Docking;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views
{
    public partial class UsagesPanelView : UserControl
    {
        /// <summary>
        /// Created in the constructor on the designer's container, so it is disposed together with
        /// that container.
        /// </summary>
        private readonly BindingSource _bindingSource;
        private IUsagesPanelPresenter _presenter;

        public string PanelTitle
        { 
            get
            {
#pragma warning disable 612
                // The title belongs to the nearest NDockingPanel ancestor. When the view is not
                // docked, the getter returns null and the setter does nothing.
                var dockPanel = this.GetParents().OfType<NDockingPanel>().FirstOrDefault();
#pragma warning restore 612
                return dockPanel?.Text;
            }
            set
            {
#pragma warning disable 612
                var dockPanel = this.GetParents().OfType<NDockingPanel>().FirstOrDefault();
#pragma warning restore 612
                if (dockPanel != null)
                    dockPanel.Text = value;
            }
        }

        public IUsagesPanelPresenter Presenter 
        {
            get
            {
                return _presenter;
            }
            set
            {
                // The old presenter releases its usages before it is replaced. A null value throws
                // after that release, and the old presenter stays set.
                _presenter?.ReleaseUsages();
                _presenter = value ?? throw new ArgumentNullException("Presenter");
                _presenter.TreeNodeCollection = nTreeViewEx1.Nodes;
                // ResetBindings(false) makes the bound properties reread their values from the new
                // presenter at once.
                _bindingSource.DataSource = value;
                _bindingSource.ResetBindings(false);
            }
        }

        public string StatusLineText 
        {
            get
            {
                return label1.Text;
            }
            set
            {
                label1.Text = value;
            }
        }
        
        public UsagesPanelView()
        {
            InitializeComponent();
            
            _bindingSource = new BindingSource(container);
            // OnPropertyChanged mode also writes changes on the control side back to the
            // presenter.
            DataBindings.Add("StatusLineText", _bindingSource, "StatusLineText", false, DataSourceUpdateMode.OnPropertyChanged);
            DataBindings.Add("PanelTitle", _bindingSource, "PanelTitle", false, DataSourceUpdateMode.OnPropertyChanged);

            this.nTreeViewEx1.ItemNotify += new NLightUIItemNotifyEventHandler(OnNTreeViewExItemNotify);
            nTreeViewEx1.KeyDown += OnNTreeViewExKeyDown;
        }

        /// <summary>
        /// Requires a presenter to have been set, as the tree handlers below do; otherwise the call
        /// throws NullReferenceException.
        /// </summary>
        internal void OnClosed()
        {
            _presenter.ReleaseUsages();
        }

        private void OnNTreeViewExKeyDown(object sender, KeyEventArgs e)
        {
            _presenter.HandleKeyPress(e);
        }

        private void OnNTreeViewExItemNotify(object sender, NLightUIItemNotifyData data)
        {
            switch (data.NotifyCode)
            {
                // Only double clicks and mouse moves are forwarded. A mouse move sets
                // SelectedTreeNode to the sender, or to null when the sender is not an NTreeNode.
                case (int)ItemEvent.DoubleClick:
                    _presenter.DoubleClickByTreeNode(data.Sender);
                    break;
                
                case (int) ItemEvent.MouseMove:
                    _presenter.SelectedTreeNode = data.Sender as NTreeNode;
                    break;
            }
        }
    }
}
