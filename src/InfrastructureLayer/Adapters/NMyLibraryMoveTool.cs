using Nevron.Diagram.WinForm;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Инструмент вкладок библиотеки, которым элемент перетаскивается из библиотеки на схему.
    /// </summary>
    internal sealed class NMyLibraryMoveTool : NLibraryMoveTool
    {
    }
}
