/*
 * Lets the user edit an algorithm's Number, Group and three version parts in text boxes bound to
 * the presenter. Every keystroke is pushed into the presenter. The error provider shows problems
 * next to the fields. OnOk refuses to commit while the presenter's Error is non-empty, so invalid
 * data never reaches the presenter's own OnOk.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Owen.ExternalInterfaces.Properties;
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.PresentationLayer.Views
{
    public class AlgorithmPropertiesView : UserControl, IProjectPropertyPage
    {
        private readonly AlgorithmPropertiesPresenter _presenter;

        public AlgorithmPropertiesView(AlgorithmPropertiesPresenter presenter)
        {
            _presenter = presenter;

            components = new Container();
            InitializeComponent();

            // Creating the binding source inside the components container ties its lifetime to
            // this control, so Dispose releases it.
            var bindingSource = new BindingSource(components) {DataSource = presenter};

            // OnPropertyChanged writes each keystroke into the presenter rather than waiting for
            // focus to leave. This keeps the presenter's Error and the error icons current while
            // the user types.
            nTextBox1.DataBindings.Add("Text", bindingSource, nameof(presenter.Number), false,
                DataSourceUpdateMode.OnPropertyChanged);
            nTextBox2.DataBindings.Add("Text", bindingSource, nameof(presenter.Group), false,
                DataSourceUpdateMode.OnPropertyChanged);
            nTextBox3.DataBindings.Add("Text", bindingSource, nameof(presenter.MajorVersion), false,
                DataSourceUpdateMode.OnPropertyChanged);
            nTextBox4.DataBindings.Add("Text", bindingSource, nameof(presenter.MinorVersion), false,
                DataSourceUpdateMode.OnPropertyChanged);
            nTextBox5.DataBindings.Add("Text", bindingSource, nameof(presenter.BuildVersion), false,
                DataSourceUpdateMode.OnPropertyChanged);

            errorProvider1.Icon = Resources.warning_2099;
            // ErrorProvider shows per-field messages from the binding source's data source when
            // that source implements IDataErrorInfo, so the presenter decides which boxes get an
            // icon.
            errorProvider1.DataSource = bindingSource;
        }

        public void OnOk()
        {
            // The check runs before the presenter's commit. With invalid data the page throws,
            // naming itself through Text, and nothing is committed.
            if (!string.IsNullOrEmpty(_presenter.Error))
            {
                throw new InvalidOperationException(string.Format(Properties.Resources.PageHasWrongData, Text));
            }

            _presenter.OnOk();
        }

        /// <summary>
        /// Exposes the same message OnOk checks, so a caller can test the page before trying to
        /// commit it.
        /// </summary>
        public string GetError()
        {
            return _presenter.Error;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the container frees the binding source and error provider it owns.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer

        private IContainer components;
        private Label label1;
        private Nevron.UI.WinForm.Controls.NTextBox nTextBox1;
        private Nevron.UI.WinForm.Controls.NTextBox nTextBox2;
        private Label label2;
        private Label label3;
        private ErrorProvider errorProvider1;
        private Nevron.UI.WinForm.Controls.NTextBox nTextBox5;
        private Nevron.UI.WinForm.Controls.NTextBox nTextBox4;
        private Nevron.UI.WinForm.Controls.NTextBox nTextBox3;
        private Label label5;
        private Label label4;

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AlgorithmPropertiesView));
            this.label1 = new Label();
            this.nTextBox1 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.nTextBox2 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.label2 = new Label();
            this.label3 = new Label();
            this.errorProvider1 = new ErrorProvider(this.components);
            this.nTextBox3 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.nTextBox4 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.nTextBox5 = new Nevron.UI.WinForm.Controls.NTextBox();
            this.label4 = new Label();
            this.label5 = new Label();
            ((System.ComponentModel.ISupportInitialize) (this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nTextBox1
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox1, ((int) (resources.GetObject("nTextBox1.IconPadding"))));
            resources.ApplyResources(this.nTextBox1, "nTextBox1");
            this.nTextBox1.Name = "nTextBox1";
            // 
            // nTextBox2
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox2, ((int) (resources.GetObject("nTextBox2.IconPadding"))));
            resources.ApplyResources(this.nTextBox2, "nTextBox2");
            this.nTextBox2.Name = "nTextBox2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // errorProvider1
            // 
            this.errorProvider1.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
            this.errorProvider1.ContainerControl = this;
            // 
            // nTextBox3
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox3, ((int) (resources.GetObject("nTextBox3.IconPadding"))));
            resources.ApplyResources(this.nTextBox3, "nTextBox3");
            this.nTextBox3.Name = "nTextBox3";
            // 
            // nTextBox4
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox4, ((int) (resources.GetObject("nTextBox4.IconPadding"))));
            resources.ApplyResources(this.nTextBox4, "nTextBox4");
            this.nTextBox4.Name = "nTextBox4";
            // 
            // nTextBox5
            // 
            this.errorProvider1.SetIconPadding(this.nTextBox5, ((int) (resources.GetObject("nTextBox5.IconPadding"))));
            resources.ApplyResources(this.nTextBox5, "nTextBox5");
            this.nTextBox5.Name = "nTextBox5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // AlgorithmPropertiesView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.nTextBox5);
            this.Controls.Add(this.nTextBox4);
            this.Controls.Add(this.nTextBox3);
            this.Controls.Add(this.nTextBox2);
            this.Controls.Add(this.nTextBox1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "AlgorithmPropertiesView";
            ((System.ComponentModel.ISupportInitialize) (this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
