using CommandProcessor;
using ProgramRelayFbd.Messages.Commands.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	public sealed partial class LogicCommandProcessor : BaseCommandProcessor
	{
		public LogicCommandProcessor() : base(null)
		{
		}

		protected override CommandResult HandleCommand(Command command)
		{
			// Only OpenFunctionCommand is handled. Any other command throws
			// UnhandledCommandException.
			return command switch
			{
				OpenFunctionCommand openFunction => HandleOpenFunctionCommand(openFunction),
				_ => throw new UnhandledCommandException(command),
			};
		}
	}
}
