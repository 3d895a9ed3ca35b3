using System.Windows.Forms;

namespace ProgramRelayFBD.InfrastructureLayer.PresentationLayer
{
    /// <summary>
    /// Элемент управления, предоставляющий индикацию статуса в строке состояния.
    /// </summary>
    /// <remarks>В комментарии к расширению <see cref="StatusBarExtensions"/> указан порядок использования элемента
    /// управления.</remarks>
    public sealed class ToolStripColorProgressBarHost : ToolStripControlHost
    {
        /// <summary>
        /// Тип строки состояния в которой расположен элемент управления.
        /// </summary>
        public TypeStatusPanel TypeStatusPanel
        {
            get;
        }

        /// <summary>
        /// Инициализирует <see cref="ToolStripColorProgressBarHost"/>.
        /// </summary>
        public ToolStripColorProgressBarHost(Control c, TypeStatusPanel typeStatusPanel) : base(c)
        {
            // Fixed at construction; it records the status-bar type the host belongs to.
            TypeStatusPanel = typeStatusPanel;
        }
    }
}
