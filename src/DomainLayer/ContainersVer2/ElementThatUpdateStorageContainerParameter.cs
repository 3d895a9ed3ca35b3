/*
 * Compiles an element with no outputs that loads a target variable id, the address of the matching
 * input variable and a tolerance, then emits SET_SC_IN_VALUE for an archive parameter and ends
 * with STOP. The target is a temporary variable when a non-negative index was given through
 * FromTemporaryVariable, otherwise the parameter itself. The input address is resolved lazily
 * through the repository, and a separate small ProgramCode encodes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using Simulator;
using Owen.Compiling.Export;


namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	internal sealed class ElementThatUpdateStorageContainerParameter : Element
	{
		private readonly BaseVariableInfo _variableDescriptor;
		/// <summary>
		/// -1 means no temporary variable. BuildToProgram branches on &gt;= 0, and
		/// FromTemporaryVariable rejects negative indexes so that -1 stays reserved.
		/// </summary>
		private readonly int _tempVariableIndex;
		private readonly object _tolerance;
		private readonly IAdditionalVariableRepository _inputVariableRepository;


		public ElementThatUpdateStorageContainerParameter()
		{
		}

		private ElementThatUpdateStorageContainerParameter(
			BaseVariableInfo variableDescriptor, 
			int tempVariableIndex, 
			object tolerance, 
			IAdditionalVariableRepository inputVariableRepository)
		{
			_variableDescriptor = variableDescriptor;
			_tempVariableIndex = tempVariableIndex;
			_tolerance = tolerance;
			_inputVariableRepository = inputVariableRepository;
		}

		/// <summary>
		/// Создает обновление одного параметра из архива контейнера. Тоесть если параметр
		/// из архива получил новое значение, то данная функция проинициализирует его фактическим значением
		/// из модуля FBD.
		/// </summary>
		/// <param name="variableDescriptor"></param>
		/// <param name="tolerance">Точность с которой следует пересраивать параметр. Параметры из архива не имеют точности, поэтому грузим значение с точностью устройства</param>
		/// <param name="inputVariableRepository"></param>
		/// <returns></returns>
		public static ElementThatUpdateStorageContainerParameter From(
			BaseVariableInfo variableDescriptor, 
			object tolerance,
			IAdditionalVariableRepository inputVariableRepository)
		{
			return  new ElementThatUpdateStorageContainerParameter(variableDescriptor, -1, tolerance, inputVariableRepository);
		}

		public static ElementThatUpdateStorageContainerParameter FromTemporaryVariable(
			int tempVariableIndex,
			BaseVariableInfo variableDescriptor, 
			object tolerance,
			IAdditionalVariableRepository inputVariableRepository)
		{
			if (tempVariableIndex < 0)
			{
				throw new ArgumentOutOfRangeException("tempVariableIndex");
			}

			return new ElementThatUpdateStorageContainerParameter(variableDescriptor, tempVariableIndex, tolerance, inputVariableRepository);
		}

		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			var parameter = _variableDescriptor.GetRealVariable(program);
			var variableType = _variableDescriptor.TypeVariable;

			var blocks = Methods.Blocks;

			BaseVariable tempVariable;

			//work with temp variable
			if (_tempVariableIndex >= 0)
			{
				// An existing variable at that index is reused; otherwise one is created with the
				// parameter's type and FromDevice storage.
				tempVariable = program.GetVariable(_tempVariableIndex) ??
					program.CreateVariable(_tempVariableIndex, variableType, StorageType.FromDevice);

				
			}
			else
			{
				// Without a temporary index, the parameter's own id is loaded.
				tempVariable = parameter;
			}

			//write index of temp variable
			ConstantElement<int>.Create(FB.LOAD_K_INT, tempVariable.Id).Build(program, compiler, context);
			blocks[FB.LOAD_K_INT](program, tempVariable);

			// This block is registered at the current code size, so the repository lookup runs
			// only when the lazy callback is invoked. A missing input variable or an address of -1
			// then throws CompilerException.
			program.AddLazyCode(program.GetCodeSize(), () =>
			{
				var externalParameter = _inputVariableRepository
					.LoadInputVariableByVariableInfo(_variableDescriptor.UniqueId)
						?.GetRealVariable(program);

				if (externalParameter == null)
				{
					throw new CompilerException();
				}

				var address = externalParameter.Address;

				if (address == -1)
				{
					throw new CompilerException();
				}

				return GenerateCodeFromVariableAddress(address, program.Generator);
			});

			program.Stack.PushValue(Methods.NullBytes);

			// Float32 parameters get the tolerance as a 4-byte single and all other types get it
			// as a UInt32. A double tolerance of 2.7 becomes 3 because Convert rounds, and a
			// negative one throws OverflowException.
			var tolerance = variableType == VariableType.Float32
				? BitConverter.GetBytes(Convert.ToSingle(_tolerance))
				: BitConverter.GetBytes(Convert.ToUInt32(_tolerance));
			program.AddConstantBlockToCode(tolerance);
			blocks[FB.LOAD_K_TARGET_TOLERANCE](program, tolerance);

			ConstantElement<object>.Create(FB.SET_SC_IN_VALUE, null).Build(program, compiler, context);
			// The value is set on the parameter even when a temporary variable was the one loaded.
			blocks[FB.SET_SC_IN_VALUE](program, parameter);

			program.AddFunctionalBlockToCode(FB.STOP);
			blocks[FB.STOP](program);
		}

		/// <summary>
		/// Uses a throwaway ProgramCode on the same generator only to turn the address into a
		/// constant block and return its code.
		/// </summary>
		private static IEnumerable<int> GenerateCodeFromVariableAddress(int variableAddress, Generator generator)
		{
			var program = new ProgramCode(generator, generator.DeviceDescription.Architecture.StackCellSize);
			program.AddConstantBlockToCode(BitConverter.GetBytes(variableAddress));
			return program.GetCode();
		}

		public override string ToString()
		{
			return $"SAVE_CS [TempVariableIndex={_tempVariableIndex}, Parameter={_variableDescriptor}]";
		}

		protected override int GetOutputCount() => 0;
	}
}
