using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.PresentationLayer.Presenters;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public class ProjectPropertiesView : NForm
    {
        private readonly ProjectPropertiesPresenter _presenter;

        private IContainer components;
        private NTabStrip nTabStrip1;
        private Panel panel1;
        private Panel panel2;
        private NLineControl nLineControl1;
        private NButton nButton2;
        private NButton nButton1;
        private ImageList imageList1;
        
        public ProjectPropertiesView(
            ProjectPropertiesPresenter presenter)
        {
            _presenter = presenter;
            components = new System.ComponentModel.Container();
            
            InitializeComponent();
            
            nTabStrip1.Tabs.AddRange(presenter.Tabs.ToArray());

            var bindingSource = new BindingSource(components)
            {
                {presenter}
            };
            // Mono's BindingSource does not pass on the changes of its item's properties, so the
            // bindings are refreshed whenever the presenter reports one.
            presenter.PropertyChanged += (sender, args) => bindingSource.ResetBindings(false);

            this.DataBindings.Add(
                propertyName: nameof(SelectedPage), 
                dataSource: bindingSource, 
                dataMember: nameof(ProjectPropertiesPresenter.Content), 
                formattingEnabled: false, 
                updateMode: DataSourceUpdateMode.OnPropertyChanged);

            this.nTabStrip1.DataBindings.Add(
                propertyName: nameof(NTabStrip.SelectedTab), 
                dataSource: bindingSource, 
                dataMember: nameof(ProjectPropertiesPresenter.SelectedTab),
                formattingEnabled: false,
                updateMode: DataSourceUpdateMode.OnPropertyChanged);
        }
        
        [Bindable(
            bindable: true, 
            direction: System.ComponentModel.BindingDirection.OneWay)]
        public Control SelectedPage
        {
            get => panel1.Controls
                .Cast<Control>()
                .FirstOrDefault();
            set
            {
                if (panel1.Controls.IndexOf(value) >= 0)
                    return;
                
                panel1.SuspendLayout();
                panel1.Controls.Clear();
                panel1.Controls.Add(value);
                value.Dock = DockStyle.Fill;
                panel1.ResumeLayout();

                nTabStrip1.UpdateTabs();
            }
        }

        private void OnOk(object sender, EventArgs e)
        {
            try
            {
                _presenter.OnOk();
                Close();
            }
            catch (InvalidOperationException exc)
            {
                Owen.ExternalInterfaces.MessageBoxEx.Show(
                    exc.Message,
                    Brand.Current.AppTitle,
                    MessageBoxButtons.OK,
                    Owen.ExternalInterfaces.OwenSystemImages.Exclamation,
                    this,
                    null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(ProjectPropertiesView));
            this.nTabStrip1 = new NTabStrip();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.nButton2 = new NButton();
            this.nButton1 = new NButton();
            this.nLineControl1 = new NLineControl();
            this.imageList1 = new ImageList(this.components);
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // nTabStrip1
            // 
            resources.ApplyResources(this.nTabStrip1, "nTabStrip1");
            this.nTabStrip1.ImageList = this.imageList1;
            this.nTabStrip1.Name = "nTabStrip1";
            this.nTabStrip1.Palette.BaseScheme = (Nevron.UI.WinForm.Controls.ColorScheme)29;
            this.nTabStrip1.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            this.nTabStrip1.Palette.Window = Color.FromArgb(245, 245, 245);
            this.nTabStrip1.Selectable = true;
            this.nTabStrip1.SelectedIndex = -1;
            this.nTabStrip1.ShowFocusRect = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.nButton2);
            this.panel2.Controls.Add(this.nButton1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // nButton2
            // 
            resources.ApplyResources(this.nButton2, "nButton2");
            this.nButton2.Name = "nButton2";
            this.nButton2.Palette.BaseScheme = (Nevron.UI.WinForm.Controls.ColorScheme)29;
            this.nButton2.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            this.nButton2.Palette.Window = Color.FromArgb(245, 245, 245);
            this.nButton2.UseVisualStyleBackColor = false;
            this.nButton2.Click += new EventHandler(this.OnOk);
            // 
            // nButton1
            // 
            resources.ApplyResources(this.nButton1, "nButton1");
            this.nButton1.DialogResult = DialogResult.Cancel;
            this.nButton1.Name = "nButton1";
            this.nButton1.Palette.BaseScheme = (Nevron.UI.WinForm.Controls.ColorScheme)29;
            this.nButton1.Palette.BlendStyle = (Nevron.UI.BlendStyle)2;
            this.nButton1.Palette.Window = Color.FromArgb(245, 245, 245);
            this.nButton1.UseVisualStyleBackColor = false;
            // 
            // nLineControl1
            // 
            resources.ApplyResources(this.nLineControl1, "nLineControl1");
            this.nLineControl1.Name = "nLineControl1";
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "warning_2099.ico");
            // 
            // ProjectPropertiesView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.nButton1;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.nLineControl1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.nTabStrip1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProjectPropertiesView";
            this.ShowCaptionImage = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SystemMenu = false;
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
