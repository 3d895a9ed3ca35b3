/*
 * Base for commands that commit or cancel a pending variable value against a ProgramCode. Two
 * commands count as equal when their variables share a UniqueId, even if their concrete types
 * differ.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    internal abstract class BaseVariableValueCommitCommand : ICanceledCommand<ProgramCode>
    {
        internal abstract IVariableDescriptor VariableInfo { get; }

        public abstract void Execute(ProgramCode program);

        public abstract void Cancel();

        /// <summary>
        /// A scheme command and a watch-list command for the same variable are equal, because the
        /// check is on the base type.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is BaseVariableValueCommitCommand other &&
                   Equals(other.VariableInfo.UniqueId, VariableInfo.UniqueId);
        }

        public override int GetHashCode()
        {
            return VariableInfo.UniqueId.GetHashCode();
        }
    }
}
