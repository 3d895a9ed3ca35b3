/*
 * Simulates one step of an ST function block by handing its argument bytes to the ST context and
 * pushing the returned stack cell back onto the program stack. Both entry points build the same
 * input: one zero-filled 4-byte result cell followed by argument cells popped from the program
 * stack. Initialize first runs the element analysis and counts inputs from the element's input
 * ports, while RunStep counts them from the stored function's inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using STContext.Messages.CommandResults;
using STContext.Messages.Commands;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class SimulateFunctionElementService
	{
		private readonly IFunctionRepository _functionRepository;
		private readonly ICommandProcessor _stContextProcessor;

		internal SimulateFunctionElementService(IFunctionRepository functionRepository, ICommandProcessor stContextProcessor)
		{
			_functionRepository = functionRepository;
			_stContextProcessor = stContextProcessor;
		}

		public void Initialize(StFunctionElement element, ProgramCode program, ICompiledFunctionRepository compiledFunctionRepo, IAnalizeFunctionElementService analizeFunctionElement)
		{
			analizeFunctionElement.AnalizeWithoutStackChanging(element, program, compiledFunctionRepo);

			var portConnections = element.Ports.Nodes.Cast<PortConnection>().ToList();
			var stackCellsFromProgram =
				CreateStackCellsForResult().Concat(
					PopInputArgumentsFromStack(program, portConnections.Count(item => item.TypePort == PortType.Input)));

			var stackValues =
				RunStepByStackValues(stackCellsFromProgram.SelectMany(item => item.Value), element, program);

			program.PushStackValue(stackValues, () => $@"{Resources.ST_FunctionLogName} {element}");
		}

		public void RunStep(StFunctionElement element, ProgramCode program)
		{
			var function = _functionRepository.LoadById(element.FunctionUId) ?? throw new InvalidOperationException();

			var stackCellsFromProgram =
				CreateStackCellsForResult()
					.Concat(PopInputArgumentsFromStack(program, function.GetInputs().Count()));

			var stackValues =
				RunStepByStackValues(stackCellsFromProgram.SelectMany(item => item.Value), element, program);
			
			program.PushStackValue(stackValues, () => $@"{Resources.ST_FunctionLogName} {element}");
		}

		private byte[] RunStepByStackValues(IEnumerable<byte> inputStackValues, StFunctionElement element, ProgramCode program)
		{
			try
			{
				var result = _stContextProcessor.Handle(
						new SimulateFunctionCommand(element.FunctionUId, inputStackValues.ToArray()))
					.ThrowIfCommandExecutedWithException()
					.As<SimulateFunctionResult>();

				// The reply must be exactly one stack cell of the device architecture's size,
				// since it is pushed back as a single value.
				if (result.Stack.Length != program.Generator.DeviceDescription.Architecture.StackCellSize)
				{
					throw new InvalidOperationException();
				}

				return result.Stack;
			}
			catch (ContractException exception)
			{
				throw new CompilerException(exception.GetBaseException().Message);
			}
		}

		private static IEnumerable<StackCell> PopInputArgumentsFromStack(ProgramCode program, int inputCount)
		{
			return Enumerable.Range(0, inputCount).Select(_ => program.PopStackCell());
		}

		private static IEnumerable<StackCell> CreateStackCellsForResult()
		{
			return Enumerable.Repeat(new StackCell(new byte[4], null), 1);
		}
	}
}
