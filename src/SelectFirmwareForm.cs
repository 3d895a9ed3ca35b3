/*
 * Shows a dialog where the user picks one of up to two firmware pages from a tab strip and
 * confirms the choice. The presenter owns the current page. The constructor seeds
 * presenter.CurrentPage with the first non-null page and binds it to ContentControl, so panel2
 * shows the page the presenter holds. A tab change writes the chosen page back to the presenter.
 * The OK button calls presenter.OnOk and sets DialogResult to OK only if that call returns
 * normally.
 */
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using AQteck.MessageBox;
using ProgramRelayFBD.MVP;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    public class SelectFirmwareForm : Nevron.UI.WinForm.Controls.NForm
    {
        /// <summary>
        /// Holds both page slots as passed in, nulls included; the tab handler filters the nulls
        /// out and indexes what remains by tab position.
        /// </summary>
        private readonly IList<Control> _pages;
        private System.ComponentModel.IContainer components;
        private NButton nButton1;
        private Panel panel1;
        private NNumericUpDown nNumericUpDown1;
        private Label label1;
        private NTabStrip nTabStrip1;
        private Panel panel2;

        /// <summary>
        ///     Получает или задает отображаемую страницу
        /// </summary>
        [System.ComponentModel.Bindable(true, System.ComponentModel.BindingDirection.OneWay)]
        public Control ContentControl
        {
            get
            {
                // Expects panel2 to already hold a page, which the setter ensures once the binding
                // has run; on an empty panel, indexing [0] throws.
                return panel2.Controls[0];
            }

            set
            {
                var controls = panel2.Controls;

                // Skipped when the page is already shown, so repeated pushes of the same page
                // don't rebuild the panel; otherwise the old page is removed and the new one
                // docked to fill.
                if (controls.IndexOf(value) < 0)
                {
                    controls.Clear();
                    value.Dock = DockStyle.Fill;
                    controls.Add(value);
                }
            }
        }

        /// <summary> 
        /// Используется конструктором формы для вывода в Visual Studio
        /// </summary>
        public SelectFirmwareForm()
        {
            InitializeComponent();
        }
        /// <summary>
        ///     Создает экземпляр <see cref="SelectFirmwareForm"/>
        /// </summary>
        internal SelectFirmwareForm(SelectFirmwarePresenter presenter, IList<Control> pages)
            :this()
        {
            if (pages == null)
                throw new ArgumentNullException("pages");

            // Requires exactly two slots, matching the two tabs added in InitializeComponent: the
            // first slot for the device tab, the second for the extension module tab.
            if (pages.Count != 2)
                throw new ArgumentException(Resources.FirmwarePagesAtLeastOne);

            // Each null slot removes its tab, so the remaining tabs line up with the non-null
            // pages; with pages {null, X}, tab 0 is removed and the extension module tab becomes
            // index 0.
            for (int i = 0; i < 2; ++i)
            {
                if (pages[i] == null)
                {
                    nTabStrip1.Tabs.RemoveAt(i);
                }
            }
            // InitializeComponent never creates this container, so it is created here to own the
            // BindingSource and be released by Dispose; after the parameterless constructor it
            // stays null, which Dispose checks for.
            components = new System.ComponentModel.Container();
            _pages = pages;
            // Set before the binding is added so the first value read into ContentControl is a
            // real page; First throws if both slots are null.
            presenter.CurrentPage = pages.First(p => p != null);

            BindingSource source = new
                BindingSource(components)
                { presenter };
            DataBindings.Add(
                   BaseViewModel.GetPropertyName(() => this.ContentControl),
                   source,
                   BaseViewModel.GetPropertyName(()
                                                    =>
                                          presenter.CurrentPage),
                   false,
                   DataSourceUpdateMode.OnPropertyChanged);

            nButton1.Click += (a, b) =>
            {
                try
                {
                    // DialogResult is set only after OnOk returns, so an exception leaves the
                    // dialog open and shows its message in a box owned by this form.
                    presenter.OnOk();
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                catch (Exception e)
                {
                    MessageBoxEx.Show(e.Message, Brand.Current.AppTitle, MessageBoxButtons.OK,
                                       OwenSystemImages.Exclamation, this);
                }

            };
            nTabStrip1.SelectedTabChanged += (a, b) =>
            {
                // SelectedIndex counts only the remaining tabs, so it indexes the filtered
                // non-null pages, not _pages itself; in the {null, X} case, index 0 gives X.
                presenter.CurrentPage = 
                   this._pages.Where(p => p != null).ElementAt(nTabStrip1.SelectedIndex);
            };
        }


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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFirmwareForm));
            this.nButton1 = new NButton();
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.nNumericUpDown1 = new NNumericUpDown();
            this.nTabStrip1 = new NTabStrip();
            this.panel2 = new Panel();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nNumericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // nButton1
            // 
            resources.ApplyResources(this.nButton1, "nButton1");
            this.nButton1.Name = "nButton1";
            this.nButton1.UseVisualStyleBackColor = false;
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.nButton1);
            this.panel1.Name = "panel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // nNumericUpDown1
            // 
            resources.ApplyResources(this.nNumericUpDown1, "nNumericUpDown1");
            this.nNumericUpDown1.Name = "nNumericUpDown1";
            // 
            // nTabStrip1
            // 
            resources.ApplyResources(this.nTabStrip1, "nTabStrip1");
            this.nTabStrip1.Name = "nTabStrip1";
            this.nTabStrip1.Selectable = true;
            this.nTabStrip1.Tabs.AddRange(new NTab[] {
                new NTab(Owen.ExternalInterfaces.Properties.Resources.Device, (string)null, -1),
                new NTab(Resources.ExtensionModuleShort, (string)null, -1)});
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // SelectFirmwareForm
            // 
            this.AcceptButton = this.nButton1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.nTabStrip1);
            this.Controls.Add(this.panel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectFirmwareForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nNumericUpDown1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
