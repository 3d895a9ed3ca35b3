// Stand-in for the maker's framework: the contracts of on-line debugging of the user program (Owen.Compiling.OnlineDebugging).
using System.Drawing;
using Owen.ProgrammableRelay;

namespace Owen.Compiling.OnlineDebugging
{
    /// <summary>A command sent to the device while the user program is debugged.</summary>
    public interface IUserProgramCommand
    {
        /// <summary>The command's bytes as the device takes them.</summary>
        IEnumerable<byte> Pack();

        /// <summary>Called when the device has accepted the command.</summary>
        void GoToAcceptedState();
    }

    /// <summary>A command that reads or writes a cell of the program's stack at one instruction.</summary>
    public interface IUserProgramStackCommand : IUserProgramCommand
    {
        long NextInstructionNumber { get; }

        IOnlineDebugPinShape PinShape { get; }

        /// <summary>Order of the command's kind when commands are sorted.</summary>
        int CategoryOrder { get; }
    }

    /// <summary>The shape on a pin that shows its value while debugging.</summary>
    public interface IOnlineDebugPinShape
    {
        VariableType TypeValue { get; }

        Rectangle GetBounds();

        void SetNewValue(byte[] value);

        void ResetValue();

        void SetBackgroundColor(Color color);

        void FreezeChangeValue();

        void UnfreezeChangeValue();
    }

    /// <summary>Whether a pin's shape is to be shown, e.g. lies in the visible part of the view.</summary>
    public interface IVisibleElementSpecification
    {
        bool IsSatisfied(IOnlineDebugPinShape simulationElementShape);

        void Reset();
    }
}
