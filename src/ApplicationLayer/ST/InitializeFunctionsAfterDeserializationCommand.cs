using System;
using System.Linq;
using CommandProcessor;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Run once a project has been opened: the ST add-on is given the project's functions, so it
	/// edits and compiles those.
	/// </summary>
	public sealed class InitializeFunctionsAfterDeserializationCommand : ICommand
	{
		private readonly ICommandProcessor _stContextProcessor;
		private readonly IFunctionRepository _functionRepository;

		public InitializeFunctionsAfterDeserializationCommand(ICommandProcessor stContextProcessor, IFunctionRepository functionRepository)
		{
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
		}

		public void Execute()
		{
			var functions = _functionRepository.LoadAll().Select(StContextTranslator.To).ToArray();
			_stContextProcessor.Handle(new InitializeFunctionsCommand(functions)).ThrowIfCommandExecutedWithException();
		}
	}
}
