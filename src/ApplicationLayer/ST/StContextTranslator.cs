/*
 * Converts ST function data between the ST context's message types and the domain types in both
 * directions. From builds domain objects from messages, and To builds messages from domain
 * objects. Each overload converts nested inputs, outputs and data types through the matching
 * overload, carrying ids, names, source code and usage positions over field by field.
 */
using System.Linq;
using ProgramRelayFBD.DomainLayer.ST;
using DataType = STContext.Messages.DataType;
using Input = STContext.Messages.Input;
using Output = STContext.Messages.Output;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	public sealed class StContextTranslator
	{
		public static Function From(STContext.Messages.Function function)
		{
			// Inputs are passed on as a deferred Select over the message's inputs, while To
			// materializes them with ToArray.
			return new Function(function.Id, function.Inputs.Select(From), From(function.Output), function.Name, function.SourceCode);
		}

		public static CompiledFunction From(STContext.Messages.CompiledFunction function)
		{
			return new CompiledFunction(function.FunctionId, function.PCode, function.ProgramNetIndex,
				function.UsedStackDepth);
		}

		public static FunctionInput From(Input input)
		{
			return new FunctionInput(input.Name, From(input.Type));
		}

		public static FunctionOutput From(Output output)
		{
			return new FunctionOutput(From(output.Type));
		}

		public static FunctionUsage From(STContext.Messages.FunctionUsage usage)
		{
			return new FunctionUsage(usage.FunctionUId, usage.LineNumber, usage.LinePosition, usage.Text, usage.Length);
		}

		public static STContext.Messages.Function To(Function function)
		{
			return new STContext.Messages.Function(function.Id, function.GetInputs().Select(To).ToArray(), To(function.Output), function.Name, function.SourceCode);
		}

		public static STContext.Messages.Input To(FunctionInput input)
		{
			return new STContext.Messages.Input(To(input.DataType), input.Name);
		}

		public static STContext.Messages.Output To(FunctionOutput output)
		{
			return new STContext.Messages.Output(To(output.DataType));
		}

		public static STContext.Messages.FunctionUsage To(FunctionUsage usage)
		{
			return new STContext.Messages.FunctionUsage(usage.FunctionUId, usage.LineNumber, usage.LinePosition, usage.Text,
				usage.Length);
		}

		private static Owen.ProgrammableRelay.VariableType From(DataType dataType)
		{
			// Only Bool, Real and Dword have a counterpart, and any other value throws
			// NotSupportedException. The reverse mapping below keeps the same three pairs, so a
			// round trip returns the original type.
			return dataType switch
			{
				DataType.Bool => Owen.ProgrammableRelay.VariableType.Bool,
				DataType.Real => Owen.ProgrammableRelay.VariableType.Real,
				DataType.Dword => Owen.ProgrammableRelay.VariableType.Dword,
				_ => throw new System.NotSupportedException(),
			};
		}

		private static DataType To(Owen.ProgrammableRelay.VariableType variableType)
		{
			return variableType switch
			{
				Owen.ProgrammableRelay.VariableType.Bool => DataType.Bool,
				Owen.ProgrammableRelay.VariableType.Real => DataType.Real,
				Owen.ProgrammableRelay.VariableType.Dword => DataType.Dword,
				_ => throw new System.NotSupportedException(),
			};
		}
	}
}
