namespace ProgramRelayFBD.ApplicationLayer
{
	using System.Collections.Generic;
	using System.Linq;
	using Owen.ProgrammableRelay;

	/// <summary>
	/// Сервис получения адреса свободной переменной Modbus.
	/// </summary>
	internal sealed class GetFreeModbusAddressService : IGetFreeModbusAddressService
	{
		public bool GetForRemoteDevice(VariableType variableType, IEnumerable<ApplicationLayer.BoundaryDataObjects.NetworkVariableData> variableDatas, IEnumerable<StorageDescription> storages, out uint register, out uint bit)
		{
			var variables = variableDatas.ToList();
			foreach(var desc in storages)
			{
				desc.GetRegisterRange(out var startRegister, out var registerCount);
				// For boolean variables the searched range is registerCount / 16, e.g. 64
				// registers give 4.
				var endRegister = (variableType == VariableType.BooleanVariable) ? registerCount / 16 : registerCount;
				if(GetNextAddress(startRegister, endRegister, variableType, variables, out register, out bit))
					return true;
			}
			register = 0;
			bit = 0;
			return false;
		}

		public bool GetForSelfDevice(VariableType variableType,
			IEnumerable<ApplicationLayer.BoundaryDataObjects.NetworkVariableData> variableDatas, IEnumerable< StorageDescription > storages, out uint register, out uint bit)
		{
			var variables = variableDatas.ToList();
			foreach(var desc in storages)
			{
				desc.GetRegisterRange(out var startRegister, out var registerCount);
				// Registers are scanned storage by storage in the given order; the first storage
				// with room wins.
				if(GetNextAddress(startRegister, registerCount, variableType, variables, out register, out bit))
					return true;
			}
			register = 0;
			bit = 0;
			return false;
		}

		/// <summary>
		/// Получение следующего адреса переменной.
		/// </summary>
		/// <param name="variableType">Тип переменной, для которой выполняется установка параметров</param>
		/// <param name="variableInfos">Список переменных пользователя</param>
		/// <param name="register">Адрес регистра</param>
		/// <param name="bit">Адрес бита. Для некоторых типов переменных адрес бита игнорируется</param>
		/// <returns>Возвращает адрес регистра и адрес бита. Для некоторых типов переменных адрес бита игнорируется</returns>
		private static bool GetNextAddress(int startRegister, int registerCount, VariableType variableType, IEnumerable<ApplicationLayer.BoundaryDataObjects.NetworkVariableData> variableInfos, out uint register, out uint bit)
		{
			register = 0;
			bit = 0;

			var registerList = new List<uint>();
			// Candidate registers run from startRegister to startRegister + registerCount - 1.
			for(uint i = (uint)startRegister; i < startRegister + registerCount; i++)
			{
				registerList.Add(i);
			}
			var variables = variableInfos.ToList();

			foreach(var variableInfo in variables)
			{
				var variableSize = variableInfo.RegisterCount;
				var variableRegAddr = variableInfo.VariableType;
				if(variableType == VariableType.BooleanVariable)
				{
					// A boolean may share a register with other booleans, so only non-boolean
					// variables remove registers; any other type needs registers not used by
					// anything.
					if(variableRegAddr != VariableType.BooleanVariable)
						registerList.RemoveAll(r => (r >= variableInfo.Register) && (r <= (variableInfo.Register + variableSize - 1)));
				}
				else
					registerList.RemoveAll(r => (r >= variableInfo.Register) && (r <= (variableInfo.Register + variableSize - 1)));
			}

			if(registerList.Count == 0)
				return false;

			// A Float takes two registers, so its second register must be a candidate too.
			var typeSize = (variableType == VariableType.Float) ? 2u : 1u;
			register = registerList[0];
			for(var j = 0; j < registerList.Count; j++)
			{
				var idx = j;
				var bits = new List<uint>(variables
					.Where(v => (v.VariableType == VariableType.BooleanVariable) &&
					            (v.Register == registerList[idx]))
					.Select(item => item.Bit));

				// Sixteen used bits mean the register is full, and a type that would overrun the
				// candidates does not fit; move to the next candidate.
				if(bits.Count > 15 || !registerList.Contains(registerList[j] + typeSize - 1))
				{
					if(j == registerList.Count - 1)
						return false;
					continue;
				}

				register = registerList[j];
				for(uint k = 0; k <= 15; k++)
				{
					var bitNumber = k;
					if(bits.Exists(b => b == bitNumber))
						continue;
					bit = bitNumber;
					return true;
				}
			}
			// Reached when no register has a free bit; register then holds the first candidate and
			// bit is 0.
			return true;
		}
	}
}
