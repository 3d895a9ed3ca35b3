// Stand-in for the PDF viewer control (Spire.PdfViewer.Forms): no PDF renderer is served, so the control names the loaded file and hands it to the system's viewer.
using System.Diagnostics;

namespace Spire.PdfViewer.Forms
{
    /// <summary>How the pages are fitted into the control.</summary>
    public enum ZoomMode
    {
        Default,
        FitPage,
        FitWidth
    }

    /// <summary>
    /// A viewer of one PDF document. It shows the name of the file it loaded; printing opens the file
    /// in the viewer the system has for it.
    /// </summary>
    public class PdfDocumentViewer : UserControl
    {
        private readonly LinkLabel _fileLabel = new LinkLabel { Dock = DockStyle.Top, AutoSize = true };

        public PdfDocumentViewer()
        {
            Controls.Add(_fileLabel);
            _fileLabel.LinkClicked += (_, _) => PrintDoc();
        }

        /// <summary>The file loaded last, or null.</summary>
        public string FileName { get; private set; }

        public int MultiPagesThreshold { get; set; }

        public int Threshold { get; set; }

        public ZoomMode ZoomMode { get; set; }

        public void LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(null, fileName);
            }
            FileName = fileName;
            _fileLabel.Text = Path.GetFileName(fileName);
        }

        public void PrintDoc()
        {
            if (FileName != null)
            {
                Process.Start(new ProcessStartInfo(FileName) { UseShellExecute = true });
            }
        }
    }
}
