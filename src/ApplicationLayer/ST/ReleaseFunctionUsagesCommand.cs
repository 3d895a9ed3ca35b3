/*
 * Ends the ST context's observation of usages for the function id given at construction by
 * handling an end-observe command; ThrowIfCommandExecutedWithException rethrows an exception
 * raised while that command ran.
 */
using System;
using CommandProcessor;
using Owen.ExternalInterfaces;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class ReleaseFunctionUsagesCommand : ICommand
	{
		private readonly ICommandProcessor _stCommandProcessor;
		private readonly Guid _functionUId;

		public ReleaseFunctionUsagesCommand(Guid functionUId, ICommandProcessor stCommandProcessor)
		{
			_functionUId = functionUId;
			_stCommandProcessor = stCommandProcessor;
		}

		public void Execute()
		{
			_stCommandProcessor.Handle(new EndObserveFunctionUsagesCommand(_functionUId))
				.ThrowIfCommandExecutedWithException();
		}
	}
}
