// Stand-in for the maker's diagram helpers (Owen.ExternalInterfaces): the factory that puts a device's inputs and outputs on a new diagram, and node ordering.
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;

namespace Owen.ExternalInterfaces
{
    /// <summary>Puts the inputs and outputs of the device on a new diagram.</summary>
    public abstract class InputsOutputsBaseFactory
    {
        public abstract void CreateInputsOutputs(NDrawingDocument document);

        /// <summary>Makes the document at least as large as the part of it the view shows.</summary>
        protected static void FitDocumentBoundsToView(NDrawingDocument document, NDrawingView view)
        {
            var shown = view.Viewport.Bounds;
            var bounds = document.Bounds;
            document.Bounds = new NRectangleF(bounds.X, bounds.Y, Math.Max(bounds.Width, shown.Width), Math.Max(bounds.Height, shown.Height));
        }
    }

    /// <summary>Orders diagram nodes from top to bottom, and from left to right at the same height.</summary>
    public sealed class NodeCoordinatesComparer : IComparer<INNode>
    {
        public static NodeCoordinatesComparer Instance { get; } = new NodeCoordinatesComparer();

        private NodeCoordinatesComparer()
        {
        }

        public int Compare(INNode x, INNode y)
        {
            var first = (x as NModel)?.Bounds ?? default;
            var second = (y as NModel)?.Bounds ?? default;
            var byY = first.Y.CompareTo(second.Y);
            return byY != 0 ? byY : first.X.CompareTo(second.X);
        }
    }
}
