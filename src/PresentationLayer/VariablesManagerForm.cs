/*
 * Hosts the variable-table pages in one dialog and binds the dialog to a
 * ManagerVariablesPresenter. The presenter's CurrentPage drives the page container, the tab
 * strip's selection, its index and the window title, and a tab click writes the chosen page back
 * to the presenter. Each time the page changes, its toolbar commands replace the previous page's
 * commands, both on the toolbar and in Program.CommandsManager. Pages report Enter and
 * context-menu requests through events that the form subscribes to once and unsubscribes from on
 * dispose. Keyboard handling routes Escape, Ctrl+F and command shortcuts before the focused
 * control sees them.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AddOn.Messages;
using ProgramRelayFBD.MVP;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    public sealed class VariablesManagerForm : NForm
    {
        /// <summary>
        /// Created on the first context-menu request, then reused and refilled for each request;
        /// disposed in the Disposed handler.
        /// </summary>
        private NContextMenu _contextMenu;
        private readonly ManagerVariablesPresenter _presenter;
        /// <summary>
        /// Commands registered with the global commands manager for the current page, kept so they
        /// can be deregistered on the next page switch and on dispose.
        /// </summary>
        private List<NCommand> _deregisterCommands;
        private IContainer components;
        private NButton okButton;
        private NUIPanel panel2;
        private NTabStrip tabStrip;
        private NUIPanel pageContainer;
        private ToolTip clearButtonToolTip;
        private TableLayoutPanel topPanel;
        private Owen.ControlLibrary.WatermarkTextBox filterTextBox;
        private NButton clearFilterButton;
        private NButton DeleteButton;
        private NButton DuplicateButton;
        private NButton CreateButton;
        private NToolbar commandsBar;
        private NButton nButton1;

        [Bindable(true, BindingDirection.TwoWay)]
        public Control SelectedPage
        {
            // Returns the first hosted control that is a table page, or null when none is hosted.
            get { return (Control)pageContainer.Controls.OfType<IVariablesTablePage>().FirstOrDefault(); }
            set
            {
                Control.ControlCollection controls = pageContainer.Controls;
                // Rebinding the same page does nothing, so its commands are not registered twice
                // and OnActivated is not raised again.
                if (controls.IndexOf(value) >= 0)
                    return;

                controls.Clear();
                controls.Add(value);

                // Deregisters the previous page's commands before the new ones are registered, so
                // the manager never holds both sets.
                if (_deregisterCommands != null)
                    Program.CommandsManager.DeregisterCommands(_deregisterCommands);

                commandsBar.Commands.Clear();
                var page = value as IVariablesCommandsPage;
                if (page != null)
                {
                    var commands = page.VariablesCommands.ToArray();
                    commandsBar.Commands.AddRange(commands);

                    // Registers the commands together with the page's status callback.
                    Program.CommandsManager.RegisterCommands(commands, page.UpdateCommandsStatus);
                    _deregisterCommands = new List<NCommand>(commands);
                }

                var tablePage = value as IVariablesTablePage;
                if (tablePage != null)
                    tablePage.OnActivated();
            }
        }

        public VariablesManagerForm()
        {
            components = new Container();
            InitializeComponent();
        }

        internal VariablesManagerForm(ManagerVariablesPresenter presenter, int viewWidth, int viewHeight) : this()
        {
            components = new Container();

            _presenter = presenter;
            _presenter.OpenExtensionPanelCommand = new OpenExtensionPanelCommand(this);

            // A size of 0 keeps the designer size (client area 774 by 416).
            if (viewWidth != 0)
                Width = viewWidth;

            if (viewHeight != 0)
                Height = viewHeight;

            // The presenter is the binding source's only item; the source belongs to components
            // and is disposed with it.
            BindingSource bindingSource = new BindingSource(components) { presenter };
            // Mono's BindingSource does not pass on the changes of its item's properties, so the
            // bindings are refreshed whenever the presenter reports one.
            presenter.PropertyChanged += (a, args) => bindingSource.ResetBindings(false);

            // Two-way binding with formatting off: a new CurrentPage lands directly in the
            // SelectedPage setter.
            DataBindings.Add(new Binding(
                "SelectedPage",
                bindingSource,
                nameof(ManagerVariablesPresenter.CurrentPage),
                false,
                DataSourceUpdateMode.OnPropertyChanged));

            Binding tabBinding = new Binding(
                "SelectedTab",
                bindingSource,
                nameof(ManagerVariablesPresenter.CurrentPage),
                true,
                DataSourceUpdateMode.OnPropertyChanged);
            // Format finds the tab whose Param is the same page object, or null. Parse maps a
            // selected tab back to its page, so a tab click updates CurrentPage.
            tabBinding.Format += (a, args) => args.Value = tabStrip.Tabs.Cast<NTab>().FirstOrDefault(item => args.Value == item.Param);
            tabBinding.Parse += (a, args) => args.Value = ((NTab)args.Value).Param as IVariablesTablePage;
            tabStrip.DataBindings.Add(tabBinding);

            var tabIndexBinding = new Binding(
                BaseViewModel.GetPropertyName(() => tabStrip.SelectedIndex),
                bindingSource,
                BaseViewModel.GetPropertyName(() => presenter.CurrentPage),
                false,
                DataSourceUpdateMode.Never);
            // Gives the page's position in Pages, or -1 for a page not in that list.
            tabIndexBinding.Format += (o, args) => args.Value = presenter.Pages.IndexOf(args.Value as IVariablesTablePage);
            tabStrip.DataBindings.Add(tabIndexBinding);

            var titleBinding = new Binding(
                BaseViewModel.GetPropertyName(() => Text),
                bindingSource,
                BaseViewModel.GetPropertyName(() => presenter.CurrentPage),
                false,
                // The title only shows the page: Mono pulls a bound control's changed property back
                // even while the binding itself sets it, and a title cannot be parsed into a page.
                DataSourceUpdateMode.Never);
            // Uses the page's own title when the current value is a page, and the generic manager
            // title otherwise (for example, null).
            titleBinding.Format += (a, args) => 
                args.Value =
                    args.Value is IVariablesTablePage
                        ? (args.Value as IVariablesTablePage).GetTitleOwnerWindow()
                        : Resources.VariableManagerString;
            DataBindings.Add(titleBinding);

            nButton1.DataBindings.Add("Visible", bindingSource, nameof(ManagerVariablesPresenter.NetworkVariableExtensionPanelVisible), false, DataSourceUpdateMode.Never);
            nButton1.DataBindings.Add("Enabled", bindingSource, nameof(ManagerVariablesPresenter.NetworkVariableExtensionPanelEnabled), false, DataSourceUpdateMode.OnPropertyChanged);
            nButton1.DataBindings.Add("Text", bindingSource, nameof(ManagerVariablesPresenter.NetworkVariableExtensionPanelText), false, DataSourceUpdateMode.OnPropertyChanged);

            clearFilterButton.DataBindings.Add("Enabled", bindingSource, nameof(ManagerVariablesPresenter.CanClearFilter), false, DataSourceUpdateMode.OnPropertyChanged);
            topPanel.DataBindings.Add("Visible", bindingSource, nameof(ManagerVariablesPresenter.FilterVisible), false, DataSourceUpdateMode.OnPropertyChanged);
            filterTextBox.DataBindings.Add("Text", bindingSource, nameof(ManagerVariablesPresenter.FilterText), false, DataSourceUpdateMode.OnPropertyChanged);

            // A single delegate instance is kept so the same handler can be removed from every
            // page in the Disposed handler.
            EventHandler pageEnterPressed = (sender, e) => OnPageOk((IVariablesTablePage)sender);

            tabStrip.Tabs.AddRange(
                _presenter.Pages.Select(item =>
                {
                    // Each tab carries its page in Param, which the tab bindings use to match tabs
                    // and pages.
                    var tab = new NTab();
                    tab.Text = item.Title;
                    tab.Param = item;
                    var control = (Control)item;
                    control.Dock = DockStyle.Fill;
                    item.EnterPressed += pageEnterPressed;
                    item.ContextMenuShow += OnContextMenuShow;
                    return tab;
                })
                .ToArray());

            // Gives focus to each page as soon as it is placed in the container.
            pageContainer.ControlAdded += (a, args) =>
                {
                    Control control = args.Control;
                    control.Focus();
                };

            // Closing is cancelled whenever the presenter refuses to let the manager close.
            Closing += (a, args) => { args.Cancel = !presenter.CanCloseManager(); };
            Disposed += delegate
                            {
                                _contextMenu?.Dispose();
                                foreach (IVariablesTablePage page in _presenter.Pages)
                                {
                                    page.EnterPressed -= pageEnterPressed;
                                    page.ContextMenuShow -= OnContextMenuShow;
                                }

                                if (_deregisterCommands != null)
                                    Program.CommandsManager.DeregisterCommands(_deregisterCommands);
                            };
            Load += OnLoad;
        }


        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Escape closes the dialog only when no variable is being edited and the filter box
            // lacks focus. Escape during an edit falls through to the commands and base handling.
            if (keyData == Keys.Escape && !_presenter.IsVariableInEditMode && !filterTextBox.Focused)
            {
                Close();
                return true;
            }

            if (keyData == Keys.Escape && filterTextBox.Focused)
            {
                // Escape in the filter box sends focus back to the current page instead of
                // closing.
                _presenter.CurrentPage.Focus();
                return true;
            }

            if (keyData == (Keys.Control | Keys.F))
            {
                return filterTextBox.Focus();
            }
            
            // The first enabled toolbar command whose shortcut matches is clicked; the key is
            // still passed to the base handling afterwards.
            var activeCommand =
                commandsBar.Commands.OfType<NCommand>().FirstOrDefault(
                    c => c.Properties.Shortcut.Keys == keyData && c.Enabled);

            if (activeCommand != null)
                activeCommand.PerformClick();

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void OnLoad(object o, EventArgs eventArgs)
        {
            try
            {
                // Exceptions from page initialization are reported instead of stopping the form
                // from loading.
                _presenter.InitializeCurrentPage();
            }
            catch (Exception e)
            {
                PostExclamationMessage(this, e.Message);
            }
        }

        private static void PostExclamationMessage(IWin32Window owner, string message)
        {
            // Posting defers the message box until after the current handler, for example Load,
            // has returned.
            SynchronizationContext.Current.Post(delegate
                {
                    MessageBoxEx.Show(
                        message,
                        Brand.Current.AppTitle,
                        MessageBoxButtons.OK,
                        OwenSystemImages.Exclamation,
                        owner,
                        null);
                },
                null);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void OnPageOk(IVariablesTablePage page)
        {
            // The dialog closes only if the page accepts the Enter action.
            if (page.OnOk())
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
        }

        private void OnContextMenuShow(object sender, ActionEventArgs<IVariableDescriptor> e)
        {
            // Rows whose descriptor has no variable name get no context menu.
            if (string.IsNullOrEmpty(e.Value.NameVariable))
                return;

            if (_contextMenu == null)
                _contextMenu = new NContextMenu();

            _contextMenu.Commands.Clear();
            // Commands are fetched from the page that raised the event each time, so the menu fits
            // that page and row.
            var commands = ((IVariablesTablePage)sender).GetContextMenuCommands();
            _contextMenu.Commands.AddRange(commands);
            _contextMenu.Show(sender, Cursor.Position);
        }

        private void OnClearFilterButtonClick(object sender, EventArgs e)
        {
            _presenter.ClearFilter();
        }

        private void commandsBar_MouseClick(object sender, MouseEventArgs e)
        {
            commandsBar.Focus();
        }

        private void OnExtensionPanelClick(object sender, EventArgs e)
        {
            try
            {
                // Failures in toggling the extension panel are shown as an error box with details,
                // and the form stays open.
                _presenter.OpenOrCloseExtensionPanel();
            }
            catch (Exception exception)
            {
                MessageBoxEx.ShowBaseErrorWithDetails(exception, Brand.Current.AppTitle, null, this, null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the client area of 774 by 416. Controls dock in reverse order of addition:
        /// panel2 takes the bottom 42 pixels, tabStrip the right 20 pixels of the 374 left above
        /// it, topPanel the top 29 pixels of the remaining 754 width, and pageContainer fills the
        /// 754 by 345 that is left. topPanel places commandsBar, the filter box, the clear button
        /// and nButton1 in columns 0 to 3, with the first two columns sharing the spare width at 50
        /// percent each.
        /// </summary>
        private void InitializeComponent()
        {
        	this.components = new System.ComponentModel.Container();
        	this.okButton = new Nevron.UI.WinForm.Controls.NButton();
        	this.panel2 = new Nevron.UI.WinForm.Controls.NUIPanel();
        	this.tabStrip = new Nevron.UI.WinForm.Controls.NTabStrip();
        	this.pageContainer = new Nevron.UI.WinForm.Controls.NUIPanel();
        	this.clearButtonToolTip = new System.Windows.Forms.ToolTip(this.components);
        	this.clearFilterButton = new Nevron.UI.WinForm.Controls.NButton();
        	this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
        	this.topPanel = new System.Windows.Forms.TableLayoutPanel();
        	this.filterTextBox = new Owen.ControlLibrary.WatermarkTextBox();
        	this.commandsBar = new Nevron.UI.WinForm.Controls.NToolbar();
        	this.DeleteButton = new Nevron.UI.WinForm.Controls.NButton();
        	this.DuplicateButton = new Nevron.UI.WinForm.Controls.NButton();
        	this.CreateButton = new Nevron.UI.WinForm.Controls.NButton();
        	this.panel2.SuspendLayout();
        	this.topPanel.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// okButton
        	// 
        	this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
        	this.okButton.Location = new System.Drawing.Point(671, 10);
        	this.okButton.Name = "okButton";
        	this.okButton.Size = new System.Drawing.Size(75, 23);
        	this.okButton.TabIndex = 3;
        	this.okButton.Text = "OK";
        	this.okButton.UseVisualStyleBackColor = false;
        	this.okButton.Click += new System.EventHandler(this.OnOkClick);
        	// 
        	// panel2
        	// 
        	this.panel2.BackColor = System.Drawing.Color.Transparent;
        	this.panel2.Controls.Add(this.okButton);
        	this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
        	this.panel2.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
        	this.panel2.Location = new System.Drawing.Point(0, 374);
        	this.panel2.Name = "panel2";
        	this.panel2.Size = new System.Drawing.Size(774, 42);
        	this.panel2.TabIndex = 3;
        	// 
        	// tabStrip
        	// 
        	this.tabStrip.Dock = System.Windows.Forms.DockStyle.Right;
        	this.tabStrip.Location = new System.Drawing.Point(754, 0);
        	this.tabStrip.Name = "tabStrip";
        	this.tabStrip.Selectable = true;
        	this.tabStrip.SelectedIndex = -1;
        	this.tabStrip.Size = new System.Drawing.Size(20, 374);
        	this.tabStrip.TabAlign = Nevron.UI.WinForm.Controls.TabAlign.Right;
        	this.tabStrip.TabIndex = 2;
        	this.tabStrip.Text = "tabStrip";
        	this.tabStrip.Transparent = true;
        	// 
        	// pageContainer
        	// 
        	this.pageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.pageContainer.FillInfo.FillStyle = Nevron.UI.WinForm.Controls.FillStyle.Solid;
        	this.pageContainer.Location = new System.Drawing.Point(0, 29);
        	this.pageContainer.Name = "pageContainer";
        	this.pageContainer.Padding = new System.Windows.Forms.Padding(2, 2, 2, 0);
        	this.pageContainer.Size = new System.Drawing.Size(754, 345);
        	this.pageContainer.TabIndex = 1;
        	// 
        	// clearFilterButton
        	// 
        	this.clearFilterButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.clearFilterButton.Dock = System.Windows.Forms.DockStyle.Right;
        	this.clearFilterButton.Enabled = false;
        	this.clearFilterButton.Image = global::ProgramRelayFBD.Properties.Resources.Clean_16;
        	this.clearFilterButton.Location = new System.Drawing.Point(697, 3);
        	this.clearFilterButton.Name = "clearFilterButton";
        	this.clearFilterButton.Size = new System.Drawing.Size(22, 23);
        	this.clearFilterButton.TabIndex = 3;
        	this.clearButtonToolTip.SetToolTip(this.clearFilterButton, global::ProgramRelayFBD.Properties.Resources.ClearFilterVariablesButtonTooltip);
        	this.clearFilterButton.UseVisualStyleBackColor = false;
        	this.clearFilterButton.Click += new System.EventHandler(this.OnClearFilterButtonClick);
        	// 
        	// nButton1
        	// 
        	this.nButton1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        	this.nButton1.Location = new System.Drawing.Point(727, 3);
        	this.nButton1.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
        	this.nButton1.Name = "nButton1";
        	this.nButton1.Size = new System.Drawing.Size(24, 23);
        	this.nButton1.TabIndex = 6;
        	this.nButton1.Text = ">>";
        	this.clearButtonToolTip.SetToolTip(this.nButton1, "Панель настройки параметров");
        	this.nButton1.UseVisualStyleBackColor = false;
        	this.nButton1.Click += new System.EventHandler(this.OnExtensionPanelClick);
        	// 
        	// topPanel
        	// 
        	this.topPanel.AutoSize = true;
        	this.topPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.topPanel.BackColor = System.Drawing.Color.White;
        	this.topPanel.ColumnCount = 4;
        	this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        	this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        	this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        	this.topPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
        	this.topPanel.Controls.Add(this.filterTextBox, 1, 0);
        	this.topPanel.Controls.Add(this.clearFilterButton, 2, 0);
        	this.topPanel.Controls.Add(this.commandsBar, 0, 0);
        	this.topPanel.Controls.Add(this.nButton1, 3, 0);
        	this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
        	this.topPanel.Location = new System.Drawing.Point(0, 0);
        	this.topPanel.Name = "topPanel";
        	this.topPanel.RowCount = 1;
        	this.topPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        	this.topPanel.Size = new System.Drawing.Size(754, 29);
        	this.topPanel.TabIndex = 1;
        	// 
        	// filterTextBox
        	// 
        	this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Right;
        	this.filterTextBox.Location = new System.Drawing.Point(391, 5);
        	this.filterTextBox.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
        	this.filterTextBox.MaximumSize = new System.Drawing.Size(300, 4);
        	this.filterTextBox.MinimumSize = new System.Drawing.Size(50, 18);
        	this.filterTextBox.Name = "filterTextBox";
        	this.filterTextBox.Size = new System.Drawing.Size(300, 18);
        	this.filterTextBox.TabIndex = 4;
        	this.filterTextBox.Watermark = global::ProgramRelayFBD.Properties.Resources.Search;
        	// 
        	// commandsBar
        	// 
        	this.commandsBar.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.commandsBar.HasGripper = false;
        	this.commandsBar.Location = new System.Drawing.Point(3, 3);
        	this.commandsBar.MaximumSize = new System.Drawing.Size(0, 22);
        	this.commandsBar.Name = "commandsBar";
        	this.commandsBar.Size = new System.Drawing.Size(20, 20);
        	this.commandsBar.MouseClick += new System.Windows.Forms.MouseEventHandler(this.commandsBar_MouseClick);
        	// 
        	// DeleteButton
        	// 
        	this.DeleteButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.DeleteButton.Image = global::ProgramRelayFBD.Properties.Resources.Delete_16;
        	this.DeleteButton.Location = new System.Drawing.Point(64, 0);
        	this.DeleteButton.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
        	this.DeleteButton.Name = "DeleteButton";
        	this.DeleteButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.AquaBrightNoBorder;
        	this.DeleteButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Overlay;
        	this.DeleteButton.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
        	this.DeleteButton.Size = new System.Drawing.Size(22, 22);
        	this.DeleteButton.TabIndex = 2;
        	this.DeleteButton.UseVisualStyleBackColor = false;
        	// 
        	// DuplicateButton
        	// 
        	this.DuplicateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.DuplicateButton.Image = global::ProgramRelayFBD.Properties.Resources.Copy_16;
        	this.DuplicateButton.Location = new System.Drawing.Point(32, 0);
        	this.DuplicateButton.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
        	this.DuplicateButton.Name = "DuplicateButton";
        	this.DuplicateButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.AquaBrightNoBorder;
        	this.DuplicateButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Overlay;
        	this.DuplicateButton.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
        	this.DuplicateButton.Size = new System.Drawing.Size(22, 22);
        	this.DuplicateButton.TabIndex = 1;
        	this.DuplicateButton.UseVisualStyleBackColor = false;
        	// 
        	// CreateButton
        	// 
        	this.CreateButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        	this.CreateButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
        	this.CreateButton.Image = global::ProgramRelayFBD.Properties.Resources.About_16;
        	this.CreateButton.Location = new System.Drawing.Point(0, 0);
        	this.CreateButton.Margin = new System.Windows.Forms.Padding(0, 0, 10, 0);
        	this.CreateButton.Name = "CreateButton";
        	this.CreateButton.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.AquaBrightNoBorder;
        	this.CreateButton.Palette.BlendStyle = Nevron.UI.BlendStyle.Overlay;
        	this.CreateButton.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
        	this.CreateButton.Size = new System.Drawing.Size(22, 22);
        	this.CreateButton.TabIndex = 0;
        	this.CreateButton.UseVisualStyleBackColor = false;
        	// 
        	// VariablesManagerForm
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.ClientSize = new System.Drawing.Size(774, 416);
        	this.CloseButton = false;
        	this.Controls.Add(this.pageContainer);
        	this.Controls.Add(this.topPanel);
        	this.Controls.Add(this.tabStrip);
        	this.Controls.Add(this.panel2);
        	this.KeyPreview = true;
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "VariablesManagerForm";
        	this.ShowCaptionImage = false;
        	this.ShowIcon = false;
        	this.ShowInTaskbar = false;
        	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        	this.Text = "Менеджер переменных";
        	this.panel2.ResumeLayout(false);
        	this.topPanel.ResumeLayout(false);
        	this.topPanel.PerformLayout();
        	this.ResumeLayout(false);
        	this.PerformLayout();
        }
    }
}
