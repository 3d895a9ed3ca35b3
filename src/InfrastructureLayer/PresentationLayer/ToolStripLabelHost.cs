using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer
{
    /// <summary>
    /// Элемент управления, предоставляющий обычную этикетку в строке состояния.
    /// </summary>
    /// <remarks>В комментарии к расширению <see cref="StatusBarExtensions"/> указан порядок использования элемента
    /// управления.</remarks>
    internal sealed class ToolStripLabelHost : ToolStripControlHost
    {
        /// <summary>
        /// Wraps any control as a status-bar item without adding behavior.
        /// </summary>
        public ToolStripLabelHost(Control c) : base(c)
        {
        }
    }
}
