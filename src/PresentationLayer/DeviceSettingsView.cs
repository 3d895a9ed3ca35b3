/*
 * Shows the device settings dialog, with a tree of interfaces, an optional top panel and a main
 * panel whose contents come from the presenter's view model through one-way data bindings.
 * ShowDialog takes the presenter's view model and gives the presenter the tree's node collection.
 * It then binds the read button, both content panels and the second splitter's visibility, and
 * hooks the button, tree, load, closing and dispose events before showing the form modally. A
 * placeholder control stands in for missing content, so the bound setters get a control and not
 * null. Window size and splitter position are restored on load and saved on closing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

namespace ProgramRelayFBD.PresentationLayer;

/// <summary>
/// Вид окна настроек прибора.
/// </summary>
public class DeviceSettingsView: NForm, IDeviceSetingsView
{
    /// <summary>
    /// Содержимое окна настроек соответствующего типа прибора.
    /// </summary>
    [Bindable(true,BindingDirection.OneWay)]
    public Control? MainContentControl

    {
        // Returns the panel's first child, or null when the panel is empty; the setter leaves at
        // most one child in the panel.
        get => mainPanel.Controls.OfType<Control>().FirstOrDefault();
        set
        {
            var controls=mainPanel.Controls;
            var control = value;
            // If the control is already the panel's child, nothing is redone, so the repeated
            // ReadValue calls from the view model's change handler don't rebuild the layout.
            if (controls.IndexOf(control) >= 0)
            {//fast mode
                return;
            }

            // Layout is suspended so that docking, sizing and swapping the child are laid out
            // once, at ResumeLayout.
            mainPanel.SuspendLayout();
            control.Dock = DockStyle.Fill;

            // Sizes the control to the panel minus a border on each side. For example, a
            // 400-pixel-wide panel with a 1-pixel system border gives 398.
            control.SetBounds(0, 0,
                              mainPanel.Bounds.Width - SystemInformation.BorderSize.Width * 2,
                              mainPanel.Height - SystemInformation.BorderSize.Height * 2);
            // The previous content is removed from the panel but not disposed here.
            controls.Clear();
            controls.Add(control);
            mainPanel.ResumeLayout();

        }
    }
    /// <summary>
    /// Вспомогательное выровненное по верху содержимое окна настроек.
    /// </summary>
    [Bindable(true, BindingDirection.OneWay)]
    public Control? TopContentControl
    {
        get => topPanel.Controls.OfType<Control>().FirstOrDefault();
        set
        {
            var controls=topPanel.Controls;
            if (controls.IndexOf(value) >= 0)
            {//fast mode
                return; 
            }

            controls.Clear();
            // The placeholder means there is no top content, so the panel is hidden and left
            // empty. The placeholder is never added to it, so the getter then returns null.
            if (ReferenceEquals(value,_nullableControl))
            {
                topPanel.Visible=false;
            }
            else
            {
                topPanel.Visible = true;
                // The panel height is set to the new control's height before docking, so the top
                // strip takes as much room as its content asks for.
                topPanel.ClientSize = new(topPanel.ClientSize.Width,value.Height);
                controls.Add(value);
                value.Dock = DockStyle.Fill;
            }
        }
    }

    /// <summary>
    /// Placeholder used instead of null content. It is created in the constructor and disposed when
    /// the form is disposed.
    /// </summary>
    private readonly Control _nullableControl;
    /// <summary>
    /// Replaced by the presenter's view model in ShowDialog; the one made in the constructor only
    /// serves until then.
    /// </summary>
    private DeviceSettingsViewModel _viewModel;
    private IContainer? components;
    private NTreeViewEx treeInterfaces;
    private NSplitter nSplitter1;
    private NSplitter nSplitter2;
    private NUIPanel topPanel;
    private NUIPanel nuiPanel3;
    private NButton closeButton;
    private NUIPanel mainPanel;
    private NButton readButton;

    /// <summary>
    /// Конструктор
    /// </summary>
    public DeviceSettingsView()
    {
        InitializeComponent();
        // Owns the binding source created in ShowDialog, so Dispose releases it.
        components=new Container();
        _nullableControl = new NotSettingsView();
        _viewModel = new DeviceSettingsViewModel();
    }

    /// <inheritdoc />
    public IWin32Window Window => this;
    /// <inheritdoc />
    public void ShowDialog(DeviceSettingsPresenter presenter,IWin32Window owner)
    {
        // The view model is taken first because the bindings and the PropertyChanged handler below
        // all refer to this field's value.
        _viewModel = presenter.ViewModel;
        presenter.SetTreeNodeCollection(treeInterfaces.Nodes);
        var viewModelSource = new BindingSource(components) { _viewModel };
        var readButtonBinding  =
            readButton.DataBindings.Add(nameof(readButton.Enabled),
                                        viewModelSource,
                                        nameof(DeviceSettingsViewModel.ReadButtonEnabled), false ,
                                        DataSourceUpdateMode.OnPropertyChanged);
        var mainBinding = new Binding
                          (nameof(this.MainContentControl),
                           viewModelSource,
                           nameof(DeviceSettingsViewModel.CurrentMainContent),
                           false,
                           DataSourceUpdateMode.OnPropertyChanged);
        // A null content is turned into the placeholder before it reaches MainContentControl.
        mainBinding.Format += (_, args) => args.Value ??= _nullableControl;
        DataBindings.Add(mainBinding);
        
        
        var topBinding=new Binding(nameof(this.TopContentControl),
                                   viewModelSource,
                                   nameof(DeviceSettingsViewModel.CurrentTopContent),
                                   false,
                                   DataSourceUpdateMode.OnPropertyChanged);
        topBinding.Format += (_, args) => args.Value ??= _nullableControl;
        DataBindings.Add(topBinding);

        var visibleBinding = new Binding(nameof(Control.Visible),
                                         viewModelSource,
                                         nameof(DeviceSettingsViewModel.CurrentTopContent),
                                         false,
                                         DataSourceUpdateMode.OnPropertyChanged);
        // The splitter under the top panel is shown only while top content exists, because the
        // bound value is replaced by whether it is non-null.
        visibleBinding.Format += (_, args) => args.Value = args.Value != null;
        nSplitter2.DataBindings.Add(visibleBinding);
        // Mono's binding source does not pass a change of the view model's properties on to the
        // bindings, so they read the view model again on each change.
        _viewModel.PropertyChanged += (_, _) => Array.ForEach(new[] { readButtonBinding, mainBinding, topBinding }, binding => binding.ReadValue());
        // The continuation runs only if reading fails, and it runs on the UI thread, so the error
        // message is shown from the form's thread.
        readButton.Click +=
            (_, _) => presenter.ReadParametersAsync(presenter.GetSelectedTreeNode()).
                                ContinueWith(t => presenter.ShowErrorMessageWithDetails(t.Exception, this), 
                                             CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, 
                                             TaskScheduler.FromCurrentSynchronizationContext());
        treeInterfaces.ItemNotify +=
            (_, data) => presenter.HandleTreeInterfacesItemNotify(data, treeInterfaces.SelectedNodes, this);
        Load+=(_,_)=>
              {
                  try
                  {
                      // The tree is filled when the form loads; if that throws, the error is shown
                      // to the user and the form still opens.
                      treeInterfaces.Nodes.AddRange(presenter.GetTreeNodes().ToArray());
                  }
                  catch (Exception ex)
                  {
                      presenter.ShowErrorMessageWithDetails(ex, this);
                  }
              };
        // Disposes every tree node, the presenter and the placeholder, so the presenter's lifetime
        // ends with this form.
        Disposed += delegate
                    {
                        foreach (var node in treeInterfaces.Nodes.GetAllTreeNodes())
                        {
                            node.Dispose();
                        }
                        presenter.Dispose();
                        _nullableControl.Dispose();
                    };
        FormClosing += (_, args) =>
                       {
                           // Validate runs first so the focused control's pending value is
                           // validated before the presenter handles the closing.
                           Validate();
                           presenter.HandleFormClosing(args, this);
                           SaveWindowSettings();
                       };
        ShowDialog(owner);
    }
    /// <summary>
    /// Сохранение настроек окна.
    /// </summary>
    private void SaveWindowSettings()
    {
        // When the window is maximized or minimized, the restore size is stored instead, so the
        // next opening gets the normal-size window.
        Properties.Settings.Default.DeviceSettingsViewSize = WindowState==FormWindowState.Normal?Size:RestoreBounds.Size;
        Properties.Settings.Default.DeviceSettingsViewSplitPosition=nSplitter1.SplitPosition;
    }

    /// <summary>
    /// Attached in InitializeComponent, so it runs on Load together with the Load handler added in
    /// ShowDialog.
    /// </summary>
    private void DeviceSettingsView_Load(object sender, EventArgs e)
    {
        LoadWindowSettings();
    }

    private void LoadWindowSettings()
    {
        Size = Properties.Settings.Default.DeviceSettingsViewSize;
        nSplitter1.SplitPosition = Properties.Settings.Default.DeviceSettingsViewSplitPosition;
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(DeviceSettingsView));
        treeInterfaces = new NTreeViewEx();
        nSplitter1 = new NSplitter();
        nSplitter2 = new NSplitter();
        topPanel = new NUIPanel();
        nuiPanel3 = new NUIPanel();
        readButton = new NButton();
        closeButton = new NButton();
        mainPanel = new NUIPanel();
        nuiPanel3.SuspendLayout();
        SuspendLayout();
        // 
        // treeInterfaces
        // 
        resources.ApplyResources(treeInterfaces, "treeInterfaces");
        treeInterfaces.Name = "treeInterfaces";
        // 
        // nSplitter1
        // 
        resources.ApplyResources(nSplitter1, "nSplitter1");
        nSplitter1.Name = "nSplitter1";
        nSplitter1.TabStop = false;
        // 
        // nSplitter2
        // 
        resources.ApplyResources(nSplitter2, "nSplitter2");
        nSplitter2.Name = "nSplitter2";
        nSplitter2.TabStop = false;
        // 
        // topPanel
        // 
        resources.ApplyResources(topPanel, "topPanel");
        topPanel.FillInfo.Draw = false;
        topPanel.Name = "topPanel";
        // 
        // nuiPanel3
        // 
        nuiPanel3.Border.Style = Nevron.UI.BorderStyle3D.Flat;
        nuiPanel3.Controls.Add(readButton);
        nuiPanel3.Controls.Add(closeButton);
        resources.ApplyResources(nuiPanel3, "nuiPanel3");
        nuiPanel3.FillInfo.Draw = false;
        nuiPanel3.Name = "nuiPanel3";
        // 
        // readButton
        // 
        resources.ApplyResources(readButton, "readButton");
        readButton.Name = "readButton";
        readButton.UseVisualStyleBackColor = false;
        // 
        // closeButton
        // 
        resources.ApplyResources(closeButton, "closeButton");
        closeButton.DialogResult = DialogResult.OK;
        closeButton.Name = "closeButton";
        closeButton.UseVisualStyleBackColor = false;
        // 
        // mainPanel
        // 
        mainPanel.AutoScroll = true;
        resources.ApplyResources(mainPanel, "mainPanel");
        mainPanel.FillInfo.Draw = false;
        mainPanel.Name = "mainPanel";
        // 
        // DeviceSettingsView
        // 
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(mainPanel);
        Controls.Add(nuiPanel3);
        Controls.Add(nSplitter2);
        Controls.Add(topPanel);
        Controls.Add(nSplitter1);
        Controls.Add(treeInterfaces);
        Name = "DeviceSettingsView";
        ShowIcon = false;
        ShowInTaskbar = false;
        SystemMenu = false;
        Load += DeviceSettingsView_Load;
        nuiPanel3.ResumeLayout(false);
        ResumeLayout(false);
    }
}
