/*
 * Shows a tree of variables that supports drag and drop, with a filter row above it, and a second
 * pane that lists references, with a title above the list. The constructor that takes a presenter
 * binds the title, the filter text and the clear button's Enabled state to the presenter through a
 * BindingSource, then makes itself the presenter's view. Clicks on reference nodes, and Enter or
 * Space on the selected one, go to the presenter's ScrollToReference. The presenter's
 * NodesCountChanged event switches between the reference list and a placeholder label. Disposing
 * the control also disposes the presenter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.UI;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableListPanel;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    internal class VariablesList : UserControl, IVariablesListView
    {
        private IContainer components;
        private readonly VariablesListPresenter _presenter;
        private TreeViewDragDrop _treeView;
        private Panel panel1;
        private NTreeView _variableReferencesList;
        private Label _referencesTitle;
        private NButton clearFilterButton;
        private Panel _referencesPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private Owen.ControlLibrary.WatermarkTextBox filterTextBox;
        private Label _noRefLabel;
        private NLineControl nLineControl1;
        private NUIPanel _helpPanel;
        private SplitContainer _splitContainer;
        private Panel _dockFixPanel;

        public TreeViewDragDrop VariablesView => _treeView;

        public NTreeView RefencesView => _variableReferencesList;

        public VariablesList()
        {
            InitializeComponent();
        }

        public VariablesList(VariablesListPresenter presenter)
            : this()
        {
            // InitializeComponent never creates this container, so it is null until here. The
            // BindingSource below is registered in it, which lets Dispose release the binding
            // source.
            components = new System.ComponentModel.Container();

            var presenterSource = new BindingSource(components) { presenter };
            // Mono's BindingSource does not pass on the changes of its item's properties, so the
            // bindings are refreshed whenever the presenter reports one.
            presenter.PropertyChanged += (sender, args) => presenterSource.ResetBindings(false);

            // ControlUpdateMode.OnPropertyChanged pushes each reported change of ReferencesTitle
            // into the label straight away.
            var titleBinding = new Binding("Text", presenterSource, "ReferencesTitle", false, DataSourceUpdateMode.OnPropertyChanged)
            {
                ControlUpdateMode = ControlUpdateMode.OnPropertyChanged
            };
            _referencesTitle.DataBindings.Add(titleBinding);

            var filterTextBoxBinding = new Binding("Text", presenterSource, "FilterValue", false, DataSourceUpdateMode.OnPropertyChanged);
            filterTextBox.DataBindings.Add(filterTextBoxBinding);

            clearFilterButton.DataBindings.Add("Enabled", presenterSource, "CanClearFilter", false, DataSourceUpdateMode.OnPropertyChanged);
            _variableReferencesList.NodeMouseClick += OnVariableReferencesListNodeMouseClick;
            _variableReferencesList.KeyUp += OnVariableReferencesListKeyUp;
            _variableReferencesList.MouseMove += OnVariableReferencesListMouseHover;
            clearFilterButton.Click += (sender, args) =>
            {
                presenter.ClearFilter();
            };

            _referencesPanel.Resize += (sender, args) =>
            {
                // The x value uses this control's Width while the y value uses the panel's Height.
                // For example, a width of 332 and a panel height of 190 give the point (166, 95).
                _noRefLabel.Location = new System.Drawing.Point(Width / 2, _referencesPanel.Height / 2);
            };

            // The reference list stays hidden, and the label shows this prompt, until the first
            // NodesCountChanged from the presenter.
            _noRefLabel.Text = Resources.SelectVariableToShowReferences;
            _variableReferencesList.Visible = false;

            _treeView.ShowDragDropHints = true;
            _treeView.AllowDrop = true;
            _presenter = presenter;
            _presenter.View = this;
            // The designer sets Vertical orientation, so at construction the panes split the width
            // in half, for example 328 / 2 = 164. In Horizontal orientation the top pane gets 70%
            // of the height, for example (int)(497 * 0.7) = 347.
            _splitContainer.SplitterDistance =
                _splitContainer.Orientation == Orientation.Horizontal
                ? (int)(_splitContainer.Height * 0.7 )
                : _splitContainer.Width / 2;
            _splitContainer.Resize += (s, e) => SplitContainerResizing();
            _helpPanel.BackColor = Color.FromArgb(251, 251, 251);
            var ti = _helpPanel.TooltipInfo;
            ti.CaptionText = $"<b>{Resources.Information}</b>";
            ti.CaptionImage = Resources.Information_16;
            // The first hint is padded with spaces to the length of the second hint.
            ti.FooterText = $"<br/>{Resources.ToolTipDragDropVariable.PadRight(Resources.TooltipDragDropVariableOutput.Length)}   <br/><br/> {Resources.TooltipDragDropVariableOutput}";
            ti.VisibleDuration = -1;
            ti.InitialDelay = 100;
            _treeView.VerticalScroll.VisibleChanged += (s, e) =>
            {
                // v is the tree's width minus its view rectangle's width, which is the space the
                // vertical scrollbar takes. The help icon moves left by that amount whenever the
                // scrollbar appears or disappears.
                var v = _treeView.Width - _treeView.ViewRectangle.Width;
                _helpPanel.Location = new System.Drawing.Point(panel1.Width - _helpPanel.Width - v, _helpPanel.Location.Y);                
            };

            _treeView.BackColorChanged += (s, e) =>
                _helpPanel.BackColor = _helpPanel.Palette.Window;
            _presenter.NodesCountChanged += OnPresenterNodesCountChanged;
            _treeView.GotFocus += (s, e) =>
            {
                // If the filter has text, focus goes back to the filter box. The caret returns to
                // its old position, and DeselectAll drops any selection made by Focus, so typing
                // carries on where it stopped.
                if (!string.IsNullOrEmpty(filterTextBox.Text))
                {
                    var selectionStart = filterTextBox.SelectionStart;
                    filterTextBox.Focus();
                    filterTextBox.DeselectAll();
                    filterTextBox.SelectionStart = selectionStart;
                }
            };
            Disposed += (sender, args) => _presenter.Dispose();
        }

        private void OnVariableReferencesListMouseHover(object o, EventArgs eventArgs)
        {
            // The cursor becomes a hand only while it is over a reference node.
            var outSzone = _variableReferencesList.GetNodeAt(_variableReferencesList.PointToClient(Cursor.Position)) == null;
            _variableReferencesList.Cursor = outSzone
                ? Cursors.Default
                : Cursors.Hand;
        }

        private void OnVariableReferencesListKeyUp(object o, KeyEventArgs e)
        {
            // Enter or Space does the same thing as a mouse click on the selected node.
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
            {
                _presenter.ScrollToReference(_variableReferencesList.SelectedNode);
            }
        }

        private void OnVariableReferencesListNodeMouseClick(object o, TreeNodeMouseClickEventArgs treeNodeMouseClickEventArgs)
        {
            _presenter.ScrollToReference(treeNodeMouseClickEventArgs.Node);
        }

        private void SplitContainerResizing()
        {
            // Wider than 400 px the panes stand side by side (Vertical), and at 400 px or less one
            // above the other (Horizontal). The orientation check makes each switch happen once per
            // crossing, not on every resize.
            if (_splitContainer.Width > 400 && _splitContainer.Orientation == Orientation.Horizontal)
            {
                _splitContainer.Orientation = Orientation.Vertical;
                _splitContainer.SplitterDistance = _splitContainer.Width / 2;
            }
            else if (_splitContainer.Width <= 400 && _splitContainer.Orientation == Orientation.Vertical)
            {
                _splitContainer.Orientation = Orientation.Horizontal;
                _splitContainer.SplitterDistance = (int)(_splitContainer.Height * 0.7);
            }
        }

        private void OnPresenterNodesCountChanged(object o, EventArgs eventArgs)
        {
            // After any count change the placeholder text becomes the no-references message. The
            // placeholder is visible exactly when the list has no nodes.
            _noRefLabel.Text = Resources.NoVariableReferencesOnScheme;
            _variableReferencesList.Visible = _variableReferencesList.Nodes.Count > 0;
            _noRefLabel.Visible = !_variableReferencesList.Visible;
        }

        private void OnLoadVariablesList(object sender, EventArgs e)
        {
            // The control is docked to fill its parent only once it loads, not at construction.
            Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the BindingSource created by the presenter constructor, so that
            // source is released here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Panel1 of the split holds the filter row, docked on top, above the variable tree, with
        /// the help icon pinned to the tree's top-right corner. Panel2 holds the references title,
        /// a divider line, and then the reference list or the placeholder label.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this._helpPanel = new Nevron.UI.WinForm.Controls.NUIPanel();
            this._treeView = new Owen.ExternalInterfaces.TreeViewDragDrop();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.filterTextBox = new Owen.ControlLibrary.WatermarkTextBox();
            this.clearFilterButton = new Nevron.UI.WinForm.Controls.NButton();
            this._referencesPanel = new System.Windows.Forms.Panel();
            this.nLineControl1 = new Nevron.UI.WinForm.Controls.NLineControl();
            this._variableReferencesList = new Nevron.UI.WinForm.Controls.NTreeView();
            this._noRefLabel = new System.Windows.Forms.Label();
            this._referencesTitle = new System.Windows.Forms.Label();
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this._dockFixPanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this._referencesPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).BeginInit();
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this._dockFixPanel.SuspendLayout();
            this.SuspendLayout();
            // panel1
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this._helpPanel);
            this.panel1.Controls.Add(this._treeView);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 30);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(326, 271);
            this.panel1.TabIndex = 1;
            // _helpPanel
            this._helpPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._helpPanel.BackColor = System.Drawing.Color.White;
            this._helpPanel.BackgroundImage = global::ProgramRelayFBD.Properties.Resources.Information_16;
            this._helpPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this._helpPanel.Border.Style = Nevron.UI.BorderStyle3D.FlatThin;
            this._helpPanel.FillInfo.Draw = false;
            this._helpPanel.Location = new System.Drawing.Point(298, 2);
            this._helpPanel.Name = "_helpPanel";
            this._helpPanel.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.White;
            this._helpPanel.Palette.BlendStyle = Nevron.UI.BlendStyle.ActualColors;
            this._helpPanel.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this._helpPanel.Size = new System.Drawing.Size(24, 24);
            this._helpPanel.TabIndex = 5;
            // _treeView
            this._treeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._treeView.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._treeView.ItemDragDropMode = Nevron.UI.WinForm.Controls.ItemDragDropMode.AllowContentDrag;
            this._treeView.LineColor = System.Drawing.SystemColors.Control;
            this._treeView.Location = new System.Drawing.Point(0, 0);
            this._treeView.Name = "_treeView";
            this._treeView.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.White;
            this._treeView.Palette.BlendStyle = Nevron.UI.BlendStyle.ActualColors;
            this._treeView.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this._treeView.Size = new System.Drawing.Size(326, 271);
            this._treeView.StrokeInfo.Draw = false;
            this._treeView.TabIndex = 0;
            this._treeView.Text = "treeViewDragDrop1";
            // tableLayoutPanel1
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.filterTextBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.clearFilterButton, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(326, 30);
            this.tableLayoutPanel1.TabIndex = 4;
            // filterTextBox
            this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterTextBox.Location = new System.Drawing.Point(3, 6);
            this.filterTextBox.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.filterTextBox.MinimumSize = new System.Drawing.Size(50, 0);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.White;
            this.filterTextBox.Palette.BlendStyle = Nevron.UI.BlendStyle.ActualColors;
            this.filterTextBox.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.filterTextBox.Size = new System.Drawing.Size(292, 18);
            this.filterTextBox.TabIndex = 1;
            this.filterTextBox.Watermark = global::ProgramRelayFBD.Properties.Resources.Search;
            // clearFilterButton
            this.clearFilterButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.clearFilterButton.AutoSize = true;
            this.clearFilterButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.clearFilterButton.ButtonProperties.TooltipInfo.CaptionText = global::ProgramRelayFBD.Properties.Resources.ClearFilterVariablesButtonTooltip;
            this.clearFilterButton.Enabled = false;
            this.clearFilterButton.Image = global::ProgramRelayFBD.Properties.Resources.Clean_16;
            this.clearFilterButton.Location = new System.Drawing.Point(301, 4);
            this.clearFilterButton.Name = "clearFilterButton";
            this.clearFilterButton.Size = new System.Drawing.Size(22, 22);
            this.clearFilterButton.TabIndex = 2;            
            this.clearFilterButton.UseVisualStyleBackColor = false;
            // _referencesPanel
            this._referencesPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._referencesPanel.Controls.Add(this.nLineControl1);
            this._referencesPanel.Controls.Add(this._variableReferencesList);
            this._referencesPanel.Controls.Add(this._noRefLabel);
            this._referencesPanel.Controls.Add(this._referencesTitle);
            this._referencesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._referencesPanel.Location = new System.Drawing.Point(0, 0);
            this._referencesPanel.Name = "_referencesPanel";
            this._referencesPanel.Size = new System.Drawing.Size(328, 190);
            this._referencesPanel.TabIndex = 2;
            // nLineControl1
            this.nLineControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.nLineControl1.Location = new System.Drawing.Point(0, 20);
            this.nLineControl1.Name = "nLineControl1";
            this.nLineControl1.Size = new System.Drawing.Size(326, 2);
            this.nLineControl1.Text = "nLineControl1";
            // _variableReferencesList
            this._variableReferencesList.Border.Style = Nevron.UI.BorderStyle3D.FlatThin;
            this._variableReferencesList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._variableReferencesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this._variableReferencesList.Font = new System.Drawing.Font("Consolas", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this._variableReferencesList.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(127)))), ((int)(((byte)(127)))));
            this._variableReferencesList.Location = new System.Drawing.Point(0, 20);
            this._variableReferencesList.Name = "_variableReferencesList";
            this._variableReferencesList.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.White;
            this._variableReferencesList.Palette.BlendStyle = Nevron.UI.BlendStyle.ActualColors;
            this._variableReferencesList.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this._variableReferencesList.Size = new System.Drawing.Size(326, 168);
            this._variableReferencesList.TabIndex = 1;
            // _noRefLabel
            this._noRefLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._noRefLabel.Location = new System.Drawing.Point(0, 20);
            this._noRefLabel.Name = "_noRefLabel";
            this._noRefLabel.Size = new System.Drawing.Size(326, 168);
            this._noRefLabel.TabIndex = 4;
            this._noRefLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // _referencesTitle
            this._referencesTitle.BackColor = System.Drawing.Color.Transparent;
            this._referencesTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this._referencesTitle.Location = new System.Drawing.Point(0, 0);
            this._referencesTitle.Name = "_referencesTitle";
            this._referencesTitle.Size = new System.Drawing.Size(326, 20);
            this._referencesTitle.TabIndex = 3;
            this._referencesTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // _splitContainer
            this._splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._splitContainer.Location = new System.Drawing.Point(2, 0);
            this._splitContainer.Name = "_splitContainer";
            this._splitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
            // _splitContainer.Panel1
            this._splitContainer.Panel1.Controls.Add(this._dockFixPanel);
            // _splitContainer.Panel2
            this._splitContainer.Panel2.Controls.Add(this._referencesPanel);
            this._splitContainer.Size = new System.Drawing.Size(328, 497);
            this._splitContainer.SplitterDistance = 303;
            this._splitContainer.TabIndex = 5;
            // _dockFixPanel
            this._dockFixPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._dockFixPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._dockFixPanel.Controls.Add(this.panel1);
            this._dockFixPanel.Controls.Add(this.tableLayoutPanel1);
            this._dockFixPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._dockFixPanel.Location = new System.Drawing.Point(0, 0);
            this._dockFixPanel.Name = "_dockFixPanel";
            this._dockFixPanel.Size = new System.Drawing.Size(328, 303);
            this._dockFixPanel.TabIndex = 6;
            // VariablesList
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this._splitContainer);
            this.MinimumSize = new System.Drawing.Size(190, 200);
            this.Name = "VariablesList";
            this.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this.Size = new System.Drawing.Size(332, 499);
            this.Load += new System.EventHandler(this.OnLoadVariablesList);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this._referencesPanel.ResumeLayout(false);
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._splitContainer)).EndInit();
            this._splitContainer.ResumeLayout(false);
            this._dockFixPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
