/*
 * Pushes stackDepth empty cells onto a StackBuild, then pops the same number, so net depth is
 * unchanged; zero or a negative depth does nothing.
 */
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Simulation
{
    public sealed class ImitateStackUsageService
    {
        public void ImitateToDepth(int stackDepth, StackBuild stack)
        {
            for (var outputIndex = 0; outputIndex < stackDepth; outputIndex++)
                stack.PushCell(StackCell.Empty);

            for (var outputIndex = 0; outputIndex < stackDepth; outputIndex++)
                stack.Pop();
        }
    }
}
