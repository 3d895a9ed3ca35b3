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

		/// <summary>
		/// The logic side asks to open an ST function: its editor tab is shown in the main window.
		/// </summary>
		private CommandResult HandleOpenFunctionCommand(OpenFunctionCommand command)
		{
			Program.MainForm.Presenter.ShowDocumentByFunctionId(command.FunctionId);
			return SuccessfulResult.Instance;
		}
	}
}
