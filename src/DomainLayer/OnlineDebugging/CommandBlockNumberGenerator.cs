/*
 * Tracks the number of the last command block written, a byte starting at 0 that
 * ReadDataFromCommandBlock advances after each successful write.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class CommandBlockNumberGenerator
    {
        public byte CurrentNumber { get; private set; }

        public void Increment()
        {
            CurrentNumber++;
        }
    }
}
