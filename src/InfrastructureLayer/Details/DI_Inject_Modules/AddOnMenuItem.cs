/*
 * Immutable holder pairing a command with the title and description shown for it, as
 * ICommandDescription needs; values are stored as given, without null checks.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Details.DI_Inject_Modules
{
    internal sealed class AddOnMenuItem : ICommandDescription
    {
        public ICommand Command { get; }
        public string Title { get; }
        public string Description { get; }
        public AddOnMenuItem(ICommand command, string title, string description)
        {
            Command = command;
            Title = title;
            Description = description;
        }
    }
}
