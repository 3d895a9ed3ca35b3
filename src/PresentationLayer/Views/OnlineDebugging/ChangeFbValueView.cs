/*
 * A dialog that edits a view model's Value and Fixed flag through two-way bindings and enables OK
 * only while IsDataCorrect is true. When the view model offers a list of Items, a combo box placed
 * over the text box replaces it. The error provider shows errors from the same binding source, and
 * the OK and Cancel buttons close the form with matching dialog results.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.PresentationLayer.Views.OnlineDebugging;

public class ChangeFbValueView : Form
{
    public ChangeFbValueView(ApplicationLayer.OnlineDebugging.FbValueViewModel viewModel)
    {
        components = new System.ComponentModel.Container();
        InitializeComponent();

        if (viewModel.Items != null)
        {
            var cb = new Nevron.UI.WinForm.Controls.NComboBox
            {
                Bounds = nTextBox1.Bounds
            };

            cb.ListProperties.ColumnOnLeft = false;

            cb.Items.AddRange(viewModel.Items.Cast<object>().ToArray());
            cb.SelectedItem = viewModel.Value;

            nTextBox1.Visible = false;
            Controls.Add(cb);
            // The list takes no typed text, so OK writes back the item picked, the current value to begin with.
            nButton2.Click += (a, b) => viewModel.Value = cb.SelectedItem.ToString();
        }

        // OnPropertyChanged pushes every keystroke to Value, so the view model sees edits while
        // typing rather than when focus leaves the box.
        var bs = new BindingSource(components) { viewModel };
        nTextBox1.DataBindings.Add("Text", bs, nameof(viewModel.Value), false, DataSourceUpdateMode.OnPropertyChanged);
        nCheckBox1.DataBindings.Add("Checked", bs, nameof(viewModel.Fixed), false, DataSourceUpdateMode.OnPropertyChanged);
        nButton2.DataBindings.Add("Enabled", bs, nameof(viewModel.IsDataCorrect), false, DataSourceUpdateMode.OnPropertyChanged);

        errorProvider1.Icon = Owen.ExternalInterfaces.Properties.Resources.warning_2099;
        errorProvider1.DataSource = bs;
    }

    /// <summary>
    /// Disposing components also disposes the binding source and error provider registered in it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeFbValueView));
        this.nTextBox1 = new Nevron.UI.WinForm.Controls.NTextBox();
        this.label1 = new System.Windows.Forms.Label();
        this.nCheckBox1 = new Nevron.UI.WinForm.Controls.NCheckBox();
        this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
        this.nButton2 = new Nevron.UI.WinForm.Controls.NButton();
        this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
        this.SuspendLayout();
        // 
        // nTextBox1
        // 
        this.errorProvider1.SetIconPadding(this.nTextBox1, ((int)(resources.GetObject("nTextBox1.IconPadding"))));
        resources.ApplyResources(this.nTextBox1, "nTextBox1");
        this.nTextBox1.Name = "nTextBox1";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // nCheckBox1
        // 
        resources.ApplyResources(this.nCheckBox1, "nCheckBox1");
        this.nCheckBox1.ButtonProperties.BorderOffset = 2;
        this.nCheckBox1.Name = "nCheckBox1";
        // 
        // nButton1
        // 
        resources.ApplyResources(this.nButton1, "nButton1");
        this.nButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.nButton1.Name = "nButton1";
        // 
        // nButton2
        // 
        resources.ApplyResources(this.nButton2, "nButton2");
        this.nButton2.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.nButton2.Name = "nButton2";
        // 
        // errorProvider1
        // 
        this.errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
        this.errorProvider1.ContainerControl = this;
        // 
        // ChangeFbValueView
        // 
        this.AcceptButton = this.nButton2;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.nButton2);
        this.Controls.Add(this.nButton1);
        this.Controls.Add(this.nCheckBox1);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.nTextBox1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        this.Name = "ChangeFbValueView";
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    private System.ComponentModel.IContainer components;
    private Nevron.UI.WinForm.Controls.NTextBox nTextBox1;
    private System.Windows.Forms.Label label1;
    private Nevron.UI.WinForm.Controls.NCheckBox nCheckBox1;
    private Nevron.UI.WinForm.Controls.NButton nButton1;
    private Nevron.UI.WinForm.Controls.NButton nButton2;
    private System.Windows.Forms.ErrorProvider errorProvider1;
}
