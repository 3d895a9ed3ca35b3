// Stand-in for the diagram library's printing (Nevron.Diagram): a drawing laid out on one or more sheets and printed through System.Drawing.Printing.
using System.Drawing.Printing;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    /// <summary>How many sheets the drawing is spread over, side by side: one, two, three, four or six.</summary>
    public enum CanvasLayout
    {
        OnePage,
        TwoPages,
        ThreePages,
        FourPages,
        SixPages
    }

    /// <summary>The print settings of a drawing and the documents that print it.</summary>
    public class NPrintManager
    {
        private static readonly int[] SheetCounts = { 1, 2, 3, 4, 6 };

        public NPrintManager(NDrawingDocument document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public NDrawingDocument Document { get; }

        /// <summary>Settings that the print documents made from here start with.</summary>
        public PageSettings PageSettings { get; } = new PageSettings();

        public CanvasLayout SinglePageLayout { get; set; }

        /// <summary>When set, the whole drawing is fitted on one sheet whatever the layout.</summary>
        public bool PrintOnSinglePage { get; set; }

        /// <summary>Number of sheets the drawing takes with the current settings.</summary>
        public int SheetCount => PrintOnSinglePage ? 1 : SheetCounts[(int)SinglePageLayout];

        public NPrintDocument CreatePrintDocument() => new NPrintDocument(this);
    }

    /// <summary>A print document that prints the drawing of its manager, one slice of it a sheet.</summary>
    public class NPrintDocument : PrintDocument
    {
        private int _sheet;

        public NPrintDocument(NPrintManager printManager)
        {
            PrintManager = printManager ?? throw new ArgumentNullException(nameof(printManager));
            DefaultPageSettings = (PageSettings)printManager.PageSettings.Clone();
        }

        public NPrintManager PrintManager { get; }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            _sheet = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            var document = PrintManager.Document;
            var sheets = PrintManager.SheetCount;
            var bounds = document.Bounds;
            // The drawing is cut into equal slices across; each slice is scaled to fit the sheet's margins.
            var slice = new NRectangleF(bounds.X + bounds.Width * _sheet / sheets, bounds.Y, bounds.Width / sheets, bounds.Height);
            var area = e.MarginBounds;
            var scale = slice.Width > 0 && slice.Height > 0 ? Math.Min(area.Width / slice.Width, area.Height / slice.Height) : 1f;
            var sceneToDevice = new NMatrix2DF(scale, 0f, 0f, scale, area.X - slice.X * scale, area.Y - slice.Y * scale);

            var g = e.Graphics;
            var state = g.Save();
            g.SetClip(area);
            using (var matrix = sceneToDevice.ToMatrix()) g.MultiplyTransform(matrix);
            var context = new NPaintContext(g, sceneToDevice);
            document.PaintBackground(context);
            document.PaintContent(context);
            g.Restore(state);

            _sheet++;
            e.HasMorePages = _sheet < sheets;
            base.OnPrintPage(e);
        }
    }
}
