// Stand-in for the PDF viewer control (Spire.PdfViewer.Forms): names the loaded document and hands printing to the system.
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Spire.PdfViewer.Forms
{
    /// <summary>How the viewer fits the pages into its window.</summary>
    public enum ZoomMode
    {
        Default,
        FitPage,
        FitWidth,
    }

    /// <summary>
    /// A panel that shows which PDF file is loaded; the pages themselves are not rendered.
    /// </summary>
    public class PdfDocumentViewer : Panel
    {
        private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

        public PdfDocumentViewer()
        {
            Controls.Add(_label);
        }

        /// <summary>The path of the loaded document, null before one is loaded.</summary>
        public string FileName { get; private set; }

        public int MultiPagesThreshold { get; set; }

        public int Threshold { get; set; }

        public ZoomMode ZoomMode { get; set; }

        /// <summary>Loads a PDF file; a missing file throws FileNotFoundException.</summary>
        public void LoadFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName, fileName);
            }

            FileName = fileName;
            _label.Text = Path.GetFileName(fileName);
        }

        /// <summary>Sends the loaded document to the system's print handler for PDF files.</summary>
        public void PrintDoc()
        {
            if (FileName == null)
            {
                return;
            }

            Process.Start(new ProcessStartInfo(FileName) { Verb = "print", UseShellExecute = true });
        }
    }
}
