/*
 * Stores only the preferred width and height of a Nevron NSizeInfo and rebuilds a size info from
 * them.
 */
using System.Drawing;
using Nevron.UI.WinForm.Docking;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored preferred size of a dock zone.
    /// </summary>
    public class SizeInfoStoreModel
    {
        public int Width { get; init; }

        public int Height { get; init; }

        internal static SizeInfoStoreModel From(NSizeInfo m) => new SizeInfoStoreModel()
        {
            Width = m.PrefferedSize.Width,
            Height = m.PrefferedSize.Height
        };

        /// <summary>
        /// Members other than PrefferedSize keep whatever the parameterless constructor gives them.
        /// </summary>
        internal NSizeInfo CreateSizeInfo() => new NSizeInfo()
        {
            PrefferedSize = new Size(Width, Height)
        };
    }
}
