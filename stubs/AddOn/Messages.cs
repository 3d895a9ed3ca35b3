// Stand-in for the add-on message contract (AddOn.Messages): the menu item an add-on offers and the command that runs it.
using CommandProcessor;

namespace AddOn.Messages.Commands
{
    /// <summary>
    /// Asks an add-on for the menu item it adds to the program.
    /// </summary>
    public sealed class GetMenuItemCommand : Command
    {
    }

    /// <summary>
    /// Runs the add-on's command chosen from its menu item.
    /// </summary>
    public sealed class ExecuteCommand : Command
    {
        public ExecuteCommand(Guid commandUId, Version hostVersion)
        {
            CommandUId = commandUId;
            HostVersion = hostVersion;
        }

        public Guid CommandUId { get; }

        /// <summary>
        /// Version of the program that runs the add-on.
        /// </summary>
        public Version HostVersion { get; }
    }

    /// <summary>
    /// An add-on loaded through MEF.
    /// </summary>
    public interface IAddOnModule
    {
    }

    /// <summary>
    /// The metadata an add-on is exported with.
    /// </summary>
    public interface IAddOnExportMetadata
    {
    }
}

namespace AddOn.Messages.CommandResults
{
    /// <summary>
    /// The add-on's menu item: its text and the command it runs.
    /// </summary>
    public sealed class GetMenuItemResult : CommandResult
    {
        public GetMenuItemResult(Guid commandUId, string title, string description)
        {
            CommandUId = commandUId;
            Title = title;
            Description = description;
        }

        public Guid CommandUId { get; }

        public string Title { get; }

        public string Description { get; }
    }
}
