/*
 * Deletes a fixed list of nodes from the drawing as a single progress step; the macro element
 * passed to Excecute is not used.
 */
using Nevron.Dom;

using Owen.General.Interfaces;

using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    public class RemoveNodesCommand : IReplaceLogicWithMacroCommand
    {
        private readonly NNodeList _replacementNodes;

        public RemoveNodesCommand(NNodeList replacementNodes)
        {
            _replacementNodes = replacementNodes;
        }

        public void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress)
        {
            // The total is one because the whole list goes through a single RemoveNodes call.
            progress.Reset(Properties.Resources.DeletingNodes, 1);
            document.RemoveNodes(_replacementNodes);
            progress.Report(1);
        }
    }
}
