using System.Drawing;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Сообщает пользователю, что введенный ранее пароль не соответствует
    /// ни одному из из паролей устройств выбраной группы устройств или
    /// (или и) пароля схемы. Пользователю предоставляется возможность
    /// ввести пароль повторно.
    /// </summary>
    public class PasswordMatchForm : NForm, IPasswordForm
    {
        private readonly ProgramRelayFBD.ApplicationLayer.PasswordFormPresenter _passwordFormPresenter;

        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel ButtonsPanel;
        private NButton OkButton;
        private NButton CancelButton;
        private Panel ContentPanel;
        private Label CaptionLabel;
        private Label EnterPasswordLabel;
        private NTextBox PasswordBox;
        
        public PasswordMatchForm(ProgramRelayFBD.ApplicationLayer.PasswordFormPresenter passwordFormPresenter)
        {
            InitializeComponent();
            
            EnterPasswordLabel.Text = Resources.EnterPassword;
            CaptionLabel.Text = Resources.PasswordProtected;
            CancelButton.Text = Resources.String383;
            OkButton.Text = Resources.Ok;
            
            _passwordFormPresenter = passwordFormPresenter 
                ?? throw new System.ArgumentNullException(nameof(passwordFormPresenter));
        }

        public string UserPassword { get; private set; }

        public System.Windows.Forms.DialogResult ShowPasswordDialog(System.Windows.Forms.IWin32Window parent)
        {
            PasswordBox.Text = string.Empty;
            
            var dialogResult = base.ShowDialog(parent);
            
            if (dialogResult == System.Windows.Forms.DialogResult.OK) 
                UserPassword = PasswordBox.Text;
            
            return dialogResult;
        }
        
        private async void OnOkButtonClick(object sender, System.EventArgs e)
        {
            this.Enabled = false;
            
            var passwordMatched = await _passwordFormPresenter.IsPasswordMatches(PasswordBox.Text);
            
            this.Enabled = true;
            
            if (passwordMatched)
            {
                DialogResult = System.Windows.Forms.DialogResult.OK;
                Close();
            }
            else
                PasswordBox.Text = string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ButtonsPanel = new FlowLayoutPanel();
            this.OkButton = new NButton();
            this.CancelButton = new NButton();
            this.ContentPanel = new Panel();
            this.CaptionLabel = new Label();
            this.EnterPasswordLabel = new Label();
            this.PasswordBox = new NTextBox();
            this.ButtonsPanel.SuspendLayout();
            this.ContentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonsPanel
            // 
            this.ButtonsPanel.Controls.Add(this.OkButton);
            this.ButtonsPanel.Controls.Add(this.CancelButton);
            this.ButtonsPanel.Dock = DockStyle.Bottom;
            this.ButtonsPanel.FlowDirection = FlowDirection.RightToLeft;
            this.ButtonsPanel.Location = new Point(0, 78);
            this.ButtonsPanel.Name = "ButtonsPanel";
            this.ButtonsPanel.Padding = new Padding(10, 10, 10, 5);
            this.ButtonsPanel.Size = new Size(270, 42);
            this.ButtonsPanel.TabIndex = 6;
            // 
            // OkButton
            // 
            this.OkButton.AutoSize = true;
            this.OkButton.Dock = DockStyle.Right;
            this.OkButton.Location = new Point(172, 13);
            this.OkButton.MaximumSize = new Size(100, 23);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(75, 23);
            this.OkButton.TabIndex = 2;
            this.OkButton.UseVisualStyleBackColor = false;
            this.OkButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // CancelButton
            // 
            this.CancelButton.AutoSize = true;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Dock = DockStyle.Right;
            this.CancelButton.Location = new Point(91, 13);
            this.CancelButton.MaximumSize = new Size(100, 23);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new Size(75, 23);
            this.CancelButton.TabIndex = 3;
            this.CancelButton.UseVisualStyleBackColor = false;
            // 
            // ContentPanel
            // 
            this.ContentPanel.Controls.Add(this.CaptionLabel);
            this.ContentPanel.Controls.Add(this.EnterPasswordLabel);
            this.ContentPanel.Controls.Add(this.PasswordBox);
            this.ContentPanel.Dock = DockStyle.Fill;
            this.ContentPanel.Location = new Point(0, 0);
            this.ContentPanel.Name = "ContentPanel";
            this.ContentPanel.Padding = new Padding(10);
            this.ContentPanel.Size = new Size(270, 78);
            this.ContentPanel.TabIndex = 5;
            // 
            // CaptionLabel
            // 
            this.CaptionLabel.AutoSize = true;
            this.CaptionLabel.Location = new Point(12, 10);
            this.CaptionLabel.Name = "CaptionLabel";
            this.CaptionLabel.Size = new Size(0, 13);
            this.CaptionLabel.TabIndex = 1;
            // 
            // EnterPasswordLabel
            // 
            this.EnterPasswordLabel.AutoSize = true;
            this.EnterPasswordLabel.Location = new Point(12, 38);
            this.EnterPasswordLabel.Name = "EnterPasswordLabel";
            this.EnterPasswordLabel.Size = new Size(0, 13);
            this.EnterPasswordLabel.TabIndex = 2;
            // 
            // PasswordBox
            // 
            this.PasswordBox.Location = new Point(12, 54);
            this.PasswordBox.MaximumSize = new Size(200, 18);
            this.PasswordBox.MinimumSize = new Size(200, 18);
            this.PasswordBox.Name = "PasswordBox";
            this.PasswordBox.PasswordChar = '●';
            this.PasswordBox.Size = new Size(200, 18);
            this.PasswordBox.TabIndex = 0;
            this.PasswordBox.UseSystemPasswordChar = true;
            // 
            // PasswordMatchForm
            // 
            this.AcceptButton = this.OkButton;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(270, 120);
            this.Controls.Add(this.ContentPanel);
            this.Controls.Add(this.ButtonsPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordMatchForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "PasswordMatchForm";
            this.ButtonsPanel.ResumeLayout(false);
            this.ButtonsPanel.PerformLayout();
            this.ContentPanel.ResumeLayout(false);
            this.ContentPanel.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
