/*
 * Shows a borderless panel with a property grid for the mapping parameter that the presenter has
 * selected; visibility and selection are bound one-way to the presenter. A site with a glyph
 * service is attached to the grid, so a property whose owner reports an IDataErrorInfo error gets
 * an exclamation icon with the error text. A suggestion component offers up to five hints for the
 * row named Path. Disposing the form hides the hints and sets the presenter's PanelVisible to
 * false.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Details.VariableTable;

namespace ProgramRelayFBD.PresentationLayer;

/// <summary>
/// Представление панели расширения.
/// </summary>
public class ExtensionPanelView: NForm
{
    /// <summary>
    /// Number of hints the suggestion component is created with.
    /// </summary>
    private const int SuggestCount = 5;
    private readonly PropertyGridSuggestComponent _suggestComponent;
    private IContainer? components;
    private Panel panel1;
    private Label label1;
    private ErrorProvider errorProvider1;
    private PropertyGrid propertyGrid1;

    /// <summary>
    /// Конструктор вида панели расширения.
    /// </summary>
    public ExtensionPanelView(ExtensionPanelPresenter presenter)
    {
        InitializeComponent();
        // The grid asks its site for IPropertyValueUIService. Attaching the glyph service here is
        // how VerifyDataErrorInfo gets called for the properties the grid shows.
        SimpleSite site = new SimpleSite { Name = "GridSite", Component = propertyGrid1 };
        GlyphService service = new GlyphService();
        service.QueryPropertyUIValueItems+=VerifyDataErrorInfo;
        site.AddService<IPropertyValueUIService>(service);
        propertyGrid1.Site = site;
        
        components = new Container();
        // The presenter is the binding source's only item, so the bindings below read its
        // properties.
        var bindingSource = new BindingSource(components){presenter};
        DataBindings.Add(nameof(Visible), bindingSource, nameof(presenter.PanelVisible), false, DataSourceUpdateMode.OnPropertyChanged);
        DataBindings.Add(nameof(SelectedVariableProperty),
                         bindingSource, 
                         nameof(presenter.SelectedMappingParameter), 
                         false, 
                         DataSourceUpdateMode.OnPropertyChanged);
        // The handler uses _suggestComponent, which is assigned a few lines below; the handler
        // only runs at dispose, and by then the field is set.
        Disposed+=(_, _) =>
        {
            presenter.PanelVisible = false;
            _suggestComponent.HideHints();
        };
        _suggestComponent = new PropertyGridSuggestComponent(SuggestCount, presenter);
        _suggestComponent.SubscribeToRowByMemberDescriptorName("Path",propertyGrid1);
    }
    /// <summary>
    /// Свойства выбранного контрола.
    /// </summary>
    [SuppressMessage("ReSharper", "PropertyCanBeMadeInitOnly.Global",Justification = "Используется биндингом")]
    public object? SelectedVariableProperty
    {
        get => propertyGrid1.SelectedObject;
        set
        {
            // Skips the assignment when the grid already shows this object, so repeated binding
            // reads don't make the grid rebuild its rows.
            if (ReferenceEquals(propertyGrid1.SelectedObject,value))
            {
                return;
            }

            propertyGrid1.SelectedObject = value;
        }

    }
    /// <summary>
    /// Пустой обработчик нажатия на значок ошибки.
    /// </summary>
    private static readonly PropertyValueUIItemInvokeHandler UIItemNullHandler = (_, _, _) => { };
    /// <summary>
    /// Проверка ошибок свойства.
    /// </summary>
    private static void VerifyDataErrorInfo(ITypeDescriptorContext? context, PropertyDescriptor propDesc, System.Collections.ArrayList valueUIItemList)
    {
        IDataErrorInfo? dataError = context?.Instance as IDataErrorInfo;
        string? propName = propDesc?.Name;
        // Adds no icon when there is no IDataErrorInfo owner or no property name.
        if (dataError == null||string.IsNullOrEmpty(propName))
            return;
        string? error = dataError[propName];
        // A null or empty text from the owner's indexer means the property has no error.
        if (!string.IsNullOrEmpty(error))
            valueUIItemList.Add(new PropertyValueUIItem(Properties.Resources.Exclamation_10, UIItemNullHandler, error));
    }

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // Releases the container that owns the binding source created in the constructor.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(ExtensionPanelView));
        panel1 = new Panel();
        propertyGrid1 = new PropertyGrid();
        label1 = new Label();
        errorProvider1 = new ErrorProvider(components);
        panel1.SuspendLayout();
        ((ISupportInitialize)errorProvider1).BeginInit();
        SuspendLayout();
        // 
        // panel1
        // 
        panel1.BorderStyle = BorderStyle.FixedSingle;
        panel1.Controls.Add(propertyGrid1);
        panel1.Controls.Add(label1);
        resources.ApplyResources(panel1, "panel1");
        panel1.Name = "panel1";
        // 
        // propertyGrid1
        // 
        resources.ApplyResources(propertyGrid1, "propertyGrid1");
        propertyGrid1.HelpBackColor = Color.FromArgb(230, 230, 230);
        propertyGrid1.HelpForeColor = Color.FromArgb(0, 0, 0);
        propertyGrid1.LineColor = Color.FromArgb(230, 230, 230);
        propertyGrid1.Name = "propertyGrid1";
        propertyGrid1.PropertySort = PropertySort.NoSort;
        propertyGrid1.ToolbarVisible = false;
        propertyGrid1.ViewBackColor = Color.FromArgb(245, 245, 245);
        propertyGrid1.ViewForeColor = Color.FromArgb(0, 0, 0);
        // 
        // label1
        // 
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        // 
        // errorProvider1
        // 
        errorProvider1.BlinkStyle = ErrorBlinkStyle.NeverBlink;
        errorProvider1.ContainerControl = this;
        // 
        // ExtensionPanelView
        // 
        AutoScaleMode = AutoScaleMode.Inherit;
        resources.ApplyResources(this, "$this");
        ControlBox = false;
        Controls.Add(panel1);
        FormBorderStyle = FormBorderStyle.None;
        Name = "ExtensionPanelView";
        ShowIcon = false;
        ShowInTaskbar = false;
        panel1.ResumeLayout(false);
        ((ISupportInitialize)errorProvider1).EndInit();
        ResumeLayout(false);
    }
}
