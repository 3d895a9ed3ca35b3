/*
 * Handles commands as one link in a chain of command processors, with the next processor passed to
 * the base class. Each command is routed by its runtime type to a matching When overload. Variable
 * lookups and selection are answered through the visualisation host, with results converted by
 * VariableTranslator. Warnings are shown through the messenger.
 */
using CommandProcessor;

using Owen.ExternalInterfaces;

using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.CommandResults;

using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
	internal sealed class LogicInputCommandProcessor : BaseCommandProcessor
	{
		private readonly ExternalVisualizationHost _host;
		private readonly IShowingMessage _messenger;

		public LogicInputCommandProcessor(ExternalVisualizationHost host, IShowingMessage messenger, BaseCommandProcessor next = null)
			: base(next)
		{
			_host = host;
			_messenger = messenger;
		}

		protected override CommandResult HandleCommand(Command command)
		{
			try
			{
				// Casting to dynamic picks the When overload from the command's actual type at run
				// time. A type with no overload raises RuntimeBinderException, which becomes
				// UnhandledCommandException.
				return When((dynamic)command);
			}
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
				throw new UnhandledCommandException(command);
			}
		}

		private CommandResult When(GetVariableDescriptorCommand command)
		{
			return new GetVariableDescriptorResult(VariableTranslator.To(_host.GetVariableDescriptor(command.VariableUniqueId)));
		}

		private CommandResult When(SelectVariableCommand command)
		{
			var currentVariable = _host.GetVariableDescriptor(command.CurrentVariableId);
			// Only the first requested type is used. An empty list gives that type's default
			// value.
			var variableType = command.VariableTypes.Select(VariableTranslator.From).FirstOrDefault();
			// If the current descriptor is not a BaseVariableInfo, the as cast passes null to the
			// host.
			var newVariable = _host.SelectVariable(variableType, currentVariable as BaseVariableInfo);

			return new SelectVariableResult(VariableTranslator.To(newVariable));
		}

		private CommandResult When(DisplayWarningCommand command)
		{
			// Only the exception's message is shown, with an OK button and an exclamation image.
			// The shared success instance is then returned.
			_messenger.ShowMessage(command.Exception.Message, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Exclamation);
			return SuccessfulResult.Instance;
		}
	}
}
