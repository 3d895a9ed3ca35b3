using System;
using CommandProcessor;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ST;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Has the ST add-on compile every function it holds for the device of the generator; the code
	/// goes into the repository that the function elements are built from. A device without ST support
	/// has no functions to compile, and the add-on is not asked.
	/// </summary>
	public sealed class CompileAllFunctionsService : ICompileAllFunctionsService
	{
		private readonly ICommandProcessor _stContextProcessor;

		public CompileAllFunctionsService(ICommandProcessor stContextProcessor)
		{
			_stContextProcessor = stContextProcessor ?? throw new ArgumentNullException(nameof(stContextProcessor));
		}

		public void Compile(Generator generator, ICompiledFunctionRepository compiledFunctionRepo)
		{
			if (generator == null)
			{
				throw new ArgumentNullException(nameof(generator));
			}

			if (!StSupportedSpecification.Instance.IsSatisfied(generator.DeviceDescription))
				return;

			try
			{
				var result = _stContextProcessor.Handle(
						new CompileFunctionsCommand(generator.DeviceDescription.Architecture.StackCellSize))
					.ThrowIfCommandExecutedWithException()
					.As<CompileFunctionsResult>();

				foreach (var compiledFunction in result.Functions)
				{
					compiledFunctionRepo.Store(StContextTranslator.From(compiledFunction));
				}
			}
			catch (ContractException exception)
			{
				// Errors of the add-on are reported like those of the compiler.
				throw new CompilerException(exception.GetBaseException().Message);
			}
		}
	}
}
