using Owen.General.Interfaces;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    /// <summary>
    /// Replaces logic in a document with a macro element, reporting progress through the host.
    /// </summary>
    public interface IReplaceLogicWithMacroCommand
    {
        /// <summary>
        /// Замена старых eLoadFB на новые ElementMacro
        /// </summary>
        void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress);
    }
}
