/*
 * A modal dialog that shows one value as text, lets the user edit it and passes the text with the
 * original value's runtime type to a presenter, which builds the result. Each static entry point
 * creates a presenter, opens the form with it and reads the presenter's Result only after the
 * dialog returns OK. The password check starts from an empty string. If the presenter throws an
 * argument, format or overflow error, the message is shown and the dialog stays open.
 */
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace ProgramRelayFBD;

public class ChangeValueForm : NForm
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("CA2213", "CA2213:ненужые поля объекта", Justification = nameof(components))]
    private IContainer components;

    [SuppressMessage("Reliability", "CA2000:Ликвидировать объекты перед потерей области", Justification = "Не преобразуется нормально в дизайнере")]
    private NButton nButton1, nButton2;

    [SuppressMessage("Reliability", "CA2000:Ликвидировать объекты перед потерей области", Justification = "Не преобразуется нормально в дизайнере")]
    private NTextBox textValue;

    [SuppressMessage("Usage", "CA2213:ненужые поля объекта", Justification = "Не преобразуется нормально в дизайнере")]
    private Label labelInput;

    private readonly Type typeValue;

    private readonly IChangeValuePresenter presenter;

    public ChangeValueForm() => InitializeComponent();

    [SuppressMessage("Usage", "CA2214:Не вызывать переопределяемые методы в конструкторе", Justification = "Перезапись не переопределенных методов (Как наследие от базы)")]
    public ChangeValueForm(object value, IChangeValuePresenter presenter) : this()
    {
        // The value must be non-null. Its type is kept so the edited text can be converted back to
        // it, e.g. an int 5 is shown as "5".
        typeValue = value.GetType();
        this.presenter = presenter;
        textValue.Text = value.ToString();
        // Selecting all of the text lets typing replace the old value.
        textValue.SelectAll();
        labelInput.Text = presenter.TextInput;
        Text = presenter.Title;
    }

    private void OnOK(object sender, EventArgs e)
    {
        try
        {
            presenter.Aply(textValue.Text, typeValue);
            // This runs only after Aply returns without throwing, so invalid input never closes
            // the dialog with OK.
            DialogResult = DialogResult.OK;
        }
        catch (ArgumentException ex)
        {
            MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                          MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }
        catch (FormatException ex)
        {
            MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                        MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }
        catch (OverflowException ex)
        {
            MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                        MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
        }
    }

    /// <summary>
    /// Returns false and a null result when the dialog is cancelled or closed.
    /// </summary>
    public static bool ShowChangeValueForm(IWin32Window parent, object value, out object result)
    {
        ChangeValuePresenter presenter = new();
        using (ChangeValueForm form = new(value, presenter))
        {
            if (form.ShowDialog(parent) == DialogResult.OK)
            {
                result = presenter.Result;
                return true;
            }
        }
        result = null;

        return false;
    }

    /// <summary>
    /// Returns null when cancelled. Otherwise it returns the presenter's Result, which is cast to
    /// bool.
    /// </summary>
    public static bool? ShowVerifyPassword(IWin32Window parent, string password)
    {
        VerifyPasswordPresenter presenter = new(password);
        using (ChangeValueForm form = new (string.Empty, presenter))
        {
            if (form.ShowDialog(parent) == DialogResult.OK)
            {
                return (bool)presenter.Result;
            }
        }

        return null;
    }

    protected override void Dispose(bool disposing)
    {
        // Nothing here assigns components, so it can be null.
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// nButton1 closes with Cancel. nButton2 is the accept button wired to OnOK, so Enter runs
    /// validation instead of closing directly.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new(typeof(ChangeValueForm));
        this.nButton1 = new Nevron.UI.WinForm.Controls.NButton();
        this.nButton2 = new Nevron.UI.WinForm.Controls.NButton();
        this.textValue = new Nevron.UI.WinForm.Controls.NTextBox();
        this.labelInput = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // nButton1
        // 
        this.nButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.nButton1, "nButton1");
        this.nButton1.Name = "nButton1";
        this.nButton1.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Blue;
        this.nButton1.Palette.BlendStyle = Nevron.UI.BlendStyle.Overlay;
        this.nButton1.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
        this.nButton1.UseVisualStyleBackColor = false;
        // 
        // nButton2
        // 
        resources.ApplyResources(this.nButton2, "nButton2");
        this.nButton2.Name = "nButton2";
        this.nButton2.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Blue;
        this.nButton2.Palette.BlendStyle = Nevron.UI.BlendStyle.Overlay;
        this.nButton2.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
        this.nButton2.UseVisualStyleBackColor = false;
        this.nButton2.Click += new System.EventHandler(this.OnOK);
        // 
        // textValue
        // 
        resources.ApplyResources(this.textValue, "textValue");
        this.textValue.Name = "textValue";
        this.textValue.Palette.BaseScheme = Nevron.UI.WinForm.Controls.ColorScheme.Blue;
        this.textValue.Palette.BlendStyle = Nevron.UI.BlendStyle.Overlay;
        this.textValue.Palette.Window = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
        // 
        // labelInput
        // 
        resources.ApplyResources(this.labelInput, "labelInput");
        this.labelInput.Name = "labelInput";
        // 
        // ChangeValueForm
        // 
        this.AcceptButton = this.nButton2;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.nButton1;
        this.Controls.Add(this.labelInput);
        this.Controls.Add(this.textValue);
        this.Controls.Add(this.nButton2);
        this.Controls.Add(this.nButton1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ChangeValueForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.ResumeLayout(false);
    }
}
