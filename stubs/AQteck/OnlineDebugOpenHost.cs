// Stand-in for the online debugging library's transport contract and errors (AQteck.OnlineDebugOpenHost).
namespace AQteck.OnlineDebugOpenHost
{
    /// <summary>
    /// Carries the debugging exchange to the device.
    /// </summary>
    public interface IDebuggingTransport
    {
        void OpenConnection();

        void CloseConnection();

        /// <summary>
        /// Sends the request payload and returns the payload of the device's answer.
        /// </summary>
        Task<byte[]> SendData(IEnumerable<byte> data, CancellationToken token);
    }

    /// <summary>
    /// How long to wait before each repeat of a request; the number of values is the number of repeats.
    /// </summary>
    public interface IAttemptTimeoutProvider
    {
        IEnumerable<int> GetTimeoutBetweenAttempts();
    }

    /// <summary>
    /// Statuses with which the device refuses a debugging command.
    /// </summary>
    public enum DebugCommandStatus
    {
        DeviceDoesNotContainProgram,
        ProgramDebuggingIsDisabled,
        DebugDataIsNotPresent,
        NotReadyDeviceHasSufferedKz
    }

    /// <summary>
    /// The device refused a debugging command with <see cref="CommandStatus"/>.
    /// </summary>
    public class DebugCommandException : Exception
    {
        public DebugCommandException(DebugCommandStatus commandStatus)
            : base($"The device refused the debugging command: {commandStatus}.")
        {
            CommandStatus = commandStatus;
        }

        public DebugCommandStatus CommandStatus { get; }
    }

    /// <summary>
    /// A block of debugging commands that is sent to the device in fragments.
    /// </summary>
    public interface IUserProgramCommandBlock
    {
        /// <summary>The block's bytes in fragments of at most <paramref name="maxFragmentSize"/> bytes.</summary>
        IEnumerable<FragmentCommandBlock> Pack(int maxFragmentSize);
    }

    /// <summary>
    /// A piece of a command block: its bytes and their offset in the block.
    /// </summary>
    public sealed class FragmentCommandBlock
    {
        public FragmentCommandBlock(IEnumerable<byte> data, ushort address)
        {
            Data = data.ToArray();
            Address = address;
        }

        public byte[] Data { get; }

        public ushort Address { get; }
    }
}
