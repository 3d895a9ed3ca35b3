using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    /// <summary>
    /// Представляет страницу свойств для окна
    /// <see cref="ProjectPropertiesView"/> со сведениями
    /// о версиях приложения.
    /// </summary>
    public class ProjectInformationView : UserControl, IProjectPropertyPage
    {
        private IContainer components;
        private Label label1;
        private NTextBox appVersion;
        private NTextBox nTextBox1;
        private Label label2;

        public ProjectInformationView(FormPresenter mainPresenter)
        {
            InitializeComponent();

            var appVersion = mainPresenter.View.GetProjectDocument().VersionApplication;
            
            this.appVersion.Text = string.IsNullOrEmpty(appVersion)
                ? Resources.String294
                : appVersion;

            var schemeVersion = mainPresenter.GetSchemeDocuments()
                .FirstOrDefault()?.ApplicationVersionCreated;
            
            this.nTextBox1.Text = string.IsNullOrEmpty(schemeVersion)
                ? Resources.String294
                : schemeVersion;
        }

        public void OnOk() { }

        public string GetError() => null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ProjectInformationView));
            this.label1 = new Label();
            this.appVersion = new NTextBox();
            this.nTextBox1 = new NTextBox();
            this.label2 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // appVersion
            // 
            resources.ApplyResources(this.appVersion, "appVersion");
            this.appVersion.Name = "appVersion";
            this.appVersion.Palette.BaseScheme = (Nevron.UI.WinForm.Controls.ColorScheme)29;
            this.appVersion.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            this.appVersion.Palette.Window = Color.FromArgb(245, 245, 245);
            this.appVersion.ReadOnly = true;
            this.appVersion.TabStop = false;
            // 
            // nTextBox1
            // 
            resources.ApplyResources(this.nTextBox1, "nTextBox1");
            this.nTextBox1.Name = "nTextBox1";
            this.nTextBox1.Palette.BaseScheme = (Nevron.UI.WinForm.Controls.ColorScheme)29;
            this.nTextBox1.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            this.nTextBox1.Palette.Window = Color.FromArgb(245, 245, 245);
            this.nTextBox1.ReadOnly = true;
            this.nTextBox1.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ProjectInformationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.appVersion);
            this.Controls.Add(this.nTextBox1);
            this.Controls.Add(this.label2);
            this.Name = "ProjectInformationView";
            this.ResumeLayout(false);
        }
    }
}
