/*
 * Copies the four sides of a Windows Forms Padding into init-only fields and builds an equal
 * Padding from them again.
 */
using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels
{
    /// <summary>
    /// Stored inner margins of a dock zone.
    /// </summary>
    public class PaddingStoreModel
    {
        public int Left { get; init; }

        public int Top { get; init; }

        public int Right { get; init; }

        public int Bottom { get; init; }

        internal static PaddingStoreModel From(Padding m) => new PaddingStoreModel()
        {
            Left = m.Left,
            Top = m.Top,
            Right = m.Right,
            Bottom = m.Bottom
        };

        /// <summary>
        /// Argument order is left, top, right, bottom, which matches the Padding constructor.
        /// </summary>
        internal Padding CreatePadding() => new Padding(Left, Top, Right, Bottom);
    }
}
