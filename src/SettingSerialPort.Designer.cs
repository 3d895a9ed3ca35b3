using ProgramRelayFBD.Properties;
using Nevron.UI.WinForm.Controls;
namespace ProgramRelayFBD
{
    partial class SettingSerialPort
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingSerialPort));
            this.buttonOK = new Nevron.UI.WinForm.Controls.NButton();
            this.buttonCancel = new Nevron.UI.WinForm.Controls.NButton();
            this.propertyPort = new System.Windows.Forms.PropertyGrid();
            this._interfaceSelectionLabel = new System.Windows.Forms.Label();
            this._interfaceSelectionCombobox = new Nevron.UI.WinForm.Controls.NComboBox();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // propertyPort
            // 
            this.propertyPort.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.propertyPort.HelpForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.propertyPort.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            resources.ApplyResources(this.propertyPort, "propertyPort");
            this.propertyPort.Name = "propertyPort";
            this.propertyPort.ToolbarVisible = false;
            this.propertyPort.ViewBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(245)))), ((int)(((byte)(245)))), ((int)(((byte)(245)))));
            this.propertyPort.ViewForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            // 
            // _interfaceSelectionLabel
            // 
            resources.ApplyResources(this._interfaceSelectionLabel, "_interfaceSelectionLabel");
            this._interfaceSelectionLabel.Name = "_interfaceSelectionLabel";
            // 
            // _interfaceSelectionCombobox
            // 
            this._interfaceSelectionCombobox.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(this._interfaceSelectionCombobox, "_interfaceSelectionCombobox");
            this._interfaceSelectionCombobox.Name = "_interfaceSelectionCombobox";
            // 
            // SettingSerialPort
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.propertyPort);
            this.Controls.Add(this._interfaceSelectionCombobox);
            this.Controls.Add(this._interfaceSelectionLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingSerialPort";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnLoad);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// элемент формы
        /// </summary>
        private NButton buttonOK;
        /// <summary>
        /// элемент формы
        /// </summary>
        private NButton buttonCancel;
        /// <summary>
        /// Задание настройки порта для связи с контроллером
        /// </summary>
        private System.Windows.Forms.PropertyGrid propertyPort;
        private System.Windows.Forms.Label _interfaceSelectionLabel;
        private NComboBox _interfaceSelectionCombobox;

        #endregion
    }
}
