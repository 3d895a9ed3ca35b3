using System;
using System.Linq;
using Nevron.Dom;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// Puts the call of an ST function element into the program: the element must call the function
	/// as the library holds it now, and the function must have compiled.
	/// </summary>
	public sealed class AnalizeFunctionElementService : IAnalizeFunctionElementService
	{
		private readonly IFunctionRepository _functionRepository;

		public AnalizeFunctionElementService(IFunctionRepository functionRepository)
		{
			_functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
		}

		/// <summary>
		/// Adds the function's code; its arguments are taken from the stack and its result is left
		/// there.
		/// </summary>
		public void Analize(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepository)
		{
			var function = AddFunctionCode(element, program, compiledFunctionRepository);

			foreach (var _ in function.GetInputs())
			{
				program.PopStackCell();
			}
			program.PushStackValue(new byte[program.Generator.DeviceDescription.Architecture.StackCellSize],
				() => $@"{Resources.ST_FunctionLogName} {element}");
		}

		/// <summary>
		/// Adds the function's code and leaves the stack to the caller.
		/// </summary>
		public void AnalizeWithoutStackChanging(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepo)
		{
			AddFunctionCode(element, program, compiledFunctionRepo);
		}

		private Function AddFunctionCode(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepo)
		{
			var function = _functionRepository.LoadById(element.FunctionUId)
				?? throw new CompilerException(string.Format(Resources.StFunctionElementNotExist, element.FunctionUId, element.Title), new INNode[] { element });

			// An element placed before the function's name, inputs or output last changed no
			// longer fits the function.
			if (element.LastModificationId != function.LastModificationId)
			{
				throw new CompilerException(Resources.ST_FunctionWasModifed, new INNode[] { element });
			}

			// A function that did not compile has no code to call.
			var compiledFunction = compiledFunctionRepo.LoadByUniqueId(function.Id)
				?? throw new CompilerException(Resources.ST_FunctionWithError, new INNode[] { element });

			program.AddLazyCode(program.GetCodeSize(), () => compiledFunction.PCode.Select(item => (int)item));
			program.Generator.UsedDepthStack = Math.Max(program.Generator.UsedDepthStack,
				program.Stack.Count + compiledFunction.UsedStackDepth);
			return function;
		}
	}
}
