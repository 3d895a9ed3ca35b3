/*
 * Shows library component pages as tabs and shows the selected component's metadata and PDF
 * description beside them, on top of a log panel. The selected tab is pushed to the presenter.
 * Data bindings take the presenter's MetaDataControl and DescriptionFileName into SelectedPage and
 * DescriptionFileName. Those setters put a metadata control into the right-hand panel and load a
 * PDF into the viewer. The print and save buttons act on whatever PDF the viewer last loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

namespace ProgramRelayFBD.PresentationLayer.Views
{
   public sealed partial class ComponentManagerForm : NForm
   {
      private readonly ComponentManagerPresenter _presenter;

      [Bindable(true, BindingDirection.OneWay)]
      public Control SelectedPage
      {
         get => metaDataPanel.Controls[0];
         set
         {
            if (value == null)
            {
               pdfControlsPanel.Visible = false;
               return;
            }
            var coll = metaDataPanel.Controls;
            // Designer code adds pdfControlsPanel to metaDataPanel first, so index 0 is that panel
            // and any page sits at index 1; reselecting the shown page changes nothing.
            if (coll.IndexOf(value) >= 0) //Уже является (была данная страница и она снова выбрана)
               return;
            // With two children, the old page at index 1 is replaced, so at most one page is
            // shown. Null only hides the PDF controls and leaves the last page in place.
            if (coll.Count == 2) //Была предыдущая страница
               coll.RemoveAt(1);
            coll.Add(value);
            pdfControlsPanel.Visible = true;
         }
      }

      [Bindable(true, BindingDirection.OneWay)]
      public string DescriptionFileName
      {
         get => _docViewer.FileName;
         set
         {
            if (!string.IsNullOrEmpty(value))
            {
               _docViewer.Visible = true;
               // An empty or null name hides the viewer instead of loading.
               _docViewer.LoadFromFile(value);
            }
            else
            {
               _docViewer.Visible = false;
            }
         }
      }

      public ComponentManagerForm()
      {
         InitializeComponent();
         closeNButton.Text = Properties.Resources.String224;
      }

      public ComponentManagerForm(ComponentManagerPresenter presenter, Control logControl)
          : this()
      {
         _presenter = presenter;
         DataBindings.Add(new Binding(nameof(SelectedPage), _presenter, nameof(ComponentManagerPresenter.MetaDataControl), false,
                                      DataSourceUpdateMode.OnPropertyChanged));
         DataBindings.Add(new Binding(nameof(DescriptionFileName), _presenter, nameof(ComponentManagerPresenter.DescriptionFileName), false,
                                      DataSourceUpdateMode.OnPropertyChanged));
         managerNTabControl.SelectedTabChanged += (sender, args) =>
                                                  {
                                                     _presenter.SelectedPage = managerNTabControl.SelectedTab;
                                                  };
         // Tabs are built once, at construction; pages added to the presenter later get no tab.
         GeneratePages(_presenter.GetLibraryTabs());
         logControl.Dock = DockStyle.Fill;
         logPanel.Controls.Add(logControl);
         // The icon is read from an embedded resource, and the stream is disposed after the Icon
         // is built.
         using (Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ProgramRelayFBD.AQLogic_logo.ico"))
            Icon = new Icon(iconStream);
      }

      private void GeneratePages(IEnumerable<Control> pages)
      {
         foreach (var page in pages)
         {
            page.Dock = DockStyle.Fill;
            var nTab = new NTabPage();
            // The tab caption comes from the page's Name.
            nTab.Text = page.Name;
            nTab.Controls.Add(page);
            managerNTabControl.TabPages.Add(nTab);
         }
      }

      private void OnPrintButtonClick(object sender, EventArgs e)
      {
         _docViewer.PrintDoc();
      }
      private void OnSaveButtonClick(object sender, EventArgs e)
      {
         string path = _docViewer.FileName;
         // With no PDF loaded, no dialog is shown.
         if (string.IsNullOrEmpty(path))
            return;
         var saveFileDialog = new SaveFileDialog { DefaultExt = ".pdf", AddExtension = true, Filter = "PDF|*.pdf" };
         if (saveFileDialog.ShowDialog() == DialogResult.OK)
         {
            // Copies the loaded file byte for byte and overwrites any existing target.
            File.Copy(path, saveFileDialog.FileName, true);
         }
      }
   }
}
