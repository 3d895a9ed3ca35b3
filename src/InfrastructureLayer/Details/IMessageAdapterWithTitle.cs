/*
 * Writes messages with a title, either as information or as plain messages.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    interface IMessageAdapterWithTitle
    {
        void WriteInformationMessage(string message, string title);
        void WriteMessage(string message, string title);
    }
}
