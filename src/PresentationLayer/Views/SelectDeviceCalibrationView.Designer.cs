using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public class SelectDeviceCalibrationView : NForm
    {
        private IContainer components;
        private Label label1;
        private NComboBox nComboBox1;
        private NButton nButton1;
        private NButton nButton2;

        public object SelectedItem => nComboBox1.SelectedItem;
        
        public SelectDeviceCalibrationView(IEnumerable<object> values)
        {
            InitializeComponent();

            this.nComboBox1.Items.AddRange(values.ToArray());
            this.nComboBox1.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SelectDeviceCalibrationView));
            this.label1 = new Label();
            this.nComboBox1 = new NComboBox();
            this.nButton1 = new NButton();
            this.nButton2 = new NButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nComboBox1
            // 
            this.nComboBox1.ListProperties.ColumnOnLeft = false;
            resources.ApplyResources(this.nComboBox1, "nComboBox1");
            this.nComboBox1.Name = "nComboBox1";
            // 
            // nButton1
            // 
            resources.ApplyResources(this.nButton1, "nButton1");
            this.nButton1.DialogResult = DialogResult.Cancel;
            this.nButton1.Name = "nButton1";
            this.nButton1.UseVisualStyleBackColor = false;
            // 
            // nButton2
            // 
            resources.ApplyResources(this.nButton2, "nButton2");
            this.nButton2.DialogResult = DialogResult.OK;
            this.nButton2.Name = "nButton2";
            this.nButton2.UseVisualStyleBackColor = false;
            // 
            // SelectDeviceCalibrationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.nButton2);
            this.Controls.Add(this.nButton1);
            this.Controls.Add(this.nComboBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDeviceCalibrationView";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
