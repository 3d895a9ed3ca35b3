/*
 * Emits code that turns a list of binary variables into one integer. For the n-th variable it
 * loads the variable, 0 and 2^n and applies the IFOR block. It then chains INTEG_SUM blocks
 * starting from 0 and stores the result with TO into an output variable of the configured type.
 * Each emitted block is mirrored on program.Stack by placeholder cells.
 */
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.Entities.Elements;

internal sealed class MultiplexerElement
{
	private readonly VariableType _outputVariableType;

	/// <summary>
	/// A value of -1 means the output variable is not created yet; GetOutputVariable depends on
	/// GenerateVariable having set it.
	/// </summary>
	private int _indexVariable = -1;

	public MultiplexerElement(VariableType outputVariableType)
	{
		_outputVariableType = outputVariableType;
	}

	public void GenerateVariable(IEnumerable<BaseVariable> variables, ProgramCode program, ICompiler containerErrors,
		ISynchronizationContext synchronization)
	{
		// With an output type of -1 nothing is emitted, and even the synchronization null check is
		// skipped.
		if(_outputVariableType == (VariableType)(-1))
		{
			return;
		}

		if(synchronization is null)
		{
			throw new ArgumentNullException(nameof(synchronization));
		}

		var outputVariables = variables.ToList();
		// With no inputs, no code is emitted and no output variable is created.
		if(outputVariables.Count == 0)
		{
			return;
		}

		// Any non-binary input throws before any code is emitted.
		if(outputVariables.Any(item => item.Template.ValueType != VariableType.Binary))
		{
			throw new InvalidOperationException(Resources.OutputVariableCanNotBeBitMask);
		}

		GenerateBitToIntConverters(outputVariables, program, containerErrors, synchronization);

		GenerateAddBlocks(outputVariables.Count, program, containerErrors, synchronization);

		BaseVariable variable;

		// Later calls reuse the same program variable, so the output keeps one id across rebuilds.
		if(_indexVariable == -1)
		{
			_indexVariable = program.GetNextIndexVariable();
			variable = program.CreateVariable(_indexVariable, _outputVariableType, StorageType.Default);
		}
		else
		{
			variable = program.GetVariable(_indexVariable);
		}

		// Pops the final sum cell left by GenerateAddBlocks before the TO block stores it.
		program.Stack.Pop();

		var storeOutputVariable =
			ConstantElement<int>.Create(FB.TO, variable.Id);
		storeOutputVariable.Build(program, containerErrors, synchronization);
	}

	internal BaseVariable GetOutputVariable(ProgramCode program)
	{
		return program.GetVariable(_indexVariable);
	}

	private static void GenerateBitToIntConverters(IEnumerable<BaseVariable> outputVariables, ProgramCode program,
		ICompiler containerErrors, ISynchronizationContext synchronization)
	{
		var stackBuild = program.Stack;

		var counter = 0;
		foreach (var variable in outputVariables)
		{
			var loadVariableStack = ConstantElement<int>.Create(FB.FROM, variable.Id);
			loadVariableStack.Build(program, containerErrors, synchronization);
			stackBuild.PushCell(new StackCell(Array.Empty<byte>(), "LOAD" + counter));

			var loadingZero = ConstantElement<int>.Create(FB.INTI, 0);
			loadingZero.Build(program, containerErrors, synchronization);
			stackBuild.PushCell(new StackCell(Array.Empty<byte>(), "STACK_LOAD" + counter));

			// The second constant doubles per input: with three inputs it is 1, 2 and 4.
			var loadingOne = ConstantElement<int>.Create(FB.INTI, (int)Math.Pow(2, counter));
			loadingOne.Build(program, containerErrors, synchronization);
			stackBuild.PushCell(new StackCell(Array.Empty<byte>(), "STACK_LOAD" + counter));

			// The three operand cells are replaced by one SEL cell, so each input leaves exactly
			// one cell on the stack.
			stackBuild.Pop();
			stackBuild.Pop();
			stackBuild.Pop();
			var selectionBlock = ConstantElement<object?>.Create(FB.IFOR, null);
			selectionBlock.Build(program, containerErrors, synchronization);
			stackBuild.PushCell(new StackCell(Array.Empty<byte>(), "SEL" + counter));

			counter++;
		}
	}

	private static void GenerateAddBlocks(int count, ProgramCode program, ICompiler containerErrors,
		ISynchronizationContext synchronization)
	{
		// Starting from a 0 cell, each INTEG_SUM pops two cells and pushes one. With three SEL
		// cells the stack goes from four cells to three, two and one.
		var loadSumStack = ConstantElement<int>.Create(FB.INTI, 0);
		loadSumStack.Build(program, containerErrors, synchronization);

		program.Stack.PushCell(new StackCell(Array.Empty<byte>(), "0"));

		for (var i = 0; i < count; i++)
		{
			program.Stack.Pop();
			program.Stack.Pop();
			var addFunction = ConstantElement<object?>.Create(FB.INTEG_SUM, null);
			addFunction.Build(program, containerErrors, synchronization);
			program.Stack.PushCell(new StackCell(Array.Empty<byte>(), "ADD" + i));
		}
	}
}
