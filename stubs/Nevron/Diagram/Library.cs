// Stand-in for the diagram library's libraries (Nevron.Diagram): library documents and the masters they hold.
using System.Drawing;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Nevron.Diagram
{
    /// <summary>A library entry: a named copy of elements that can be dropped on a drawing.</summary>
    [Serializable]
    public class NMaster : NDiagramElementCollection, IDisposable
    {
        public NMaster()
        {
        }

        /// <summary>A master that holds one element.</summary>
        public NMaster(INDiagramElement element, NMeasurementUnit unit, string name, string prompt)
        {
            MeasurementUnit = unit;
            Name = name;
            Prompt = prompt;
            if (element != null) AddChild(element);
        }

        public NMeasurementUnit MeasurementUnit { get; set; } = NGraphicsUnit.Millimeter;

        public string Prompt { get; set; }

        public Image IconImage { get; set; }

        public Image ThumbnailImage { get; set; }

        public Image ListImage { get; set; }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>A document that holds masters.</summary>
    [Serializable]
    public class NLibraryDocument : NDocument
    {
        public NLibraryDocument()
        {
        }

        /// <summary>True when the node may be removed: it is a child of this document (the removing handlers are asked by the removal itself).</summary>
        public bool CanRemoveChild(INNode node) => IndexOfChild(node) >= 0;

        /// <summary>The masters, in order.</summary>
        public IEnumerable<NMaster> Masters => Children(null).OfType<NMaster>();
    }

    /// <summary>The data a library view puts on the clipboard while a master is dragged.</summary>
    [Serializable]
    public class NLibraryDataObject
    {
        public const string Format = "Library Data Object";

        public NLibraryDataObject(NMaster master)
        {
            Master = master;
        }

        public NMaster Master { get; }
    }

    /// <summary>Paints a master's elements into a bitmap.</summary>
    public class NMasterImageGenerator
    {
        public Image GenerateImage(NMaster master, Size size)
        {
            var bitmap = new Bitmap(Math.Max(size.Width, 1), Math.Max(size.Height, 1));
            using var g = Graphics.FromImage(bitmap);
            g.Clear(Color.White);
            var models = master.Children(null).OfType<NModel>().ToList();
            if (models.Count == 0) return bitmap;
            var bounds = models.Select(m => m.Bounds).Aggregate(NRectangleF.Union);
            float scale = Math.Min(size.Width / Math.Max(bounds.Width, 1f), size.Height / Math.Max(bounds.Height, 1f));
            var matrix = new NMatrix2DF(scale, 0f, 0f, scale, -bounds.X * scale, -bounds.Y * scale);
            using (var m = matrix.ToMatrix()) g.MultiplyTransform(m);
            var context = new NPaintContext(g, matrix);
            foreach (var model in models) model.Paint(context);
            return bitmap;
        }
    }
}
