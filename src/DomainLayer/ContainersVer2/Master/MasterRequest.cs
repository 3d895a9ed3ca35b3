/*
 * Immutable description of one Modbus master request. It holds the target variable and its type,
 * the Modbus function code, the register and bit, the polling Period, an optional control variable
 * and an on-change flag. The constructor rejects out-of-range values before any property is set,
 * so a half-built instance cannot exist. The control variable defaults to -1 and the on-change
 * flag to false.
 */
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class MasterRequest : ValueObject<MasterRequest>
    {
        public int VariableAddress { get; }

        public Period Period { get; }

        public int ControlVariableAddress { get; }

        public bool ByChanging { get; }

        public int RegisterNumber { get; }

        public int BitNumber { get; }

        public byte ModbusFunction { get; }

        public VariableType VariableType { get; }

        public MasterRequest(
            int variableAddress,
            VariableType variableType,
            byte modbusFunction,
            int registerNumber,
            int bitNumber,
            Period period,
            int controlVariableAddress = -1,
            bool byChanging = false)
        {
            // A bit index must fall inside one 16-bit register, so 0 to 15 inclusive.
            if (bitNumber < 0 || bitNumber > 15)
            {
                throw new System.ArgumentOutOfRangeException(nameof(bitNumber));
            }
            // Register numbers must fit an unsigned 16-bit Modbus address, 0 to 65535.
            if (registerNumber < 0 || registerNumber > 65535)
            {
                throw new System.ArgumentOutOfRangeException(nameof(registerNumber));
            }
            // A byte cannot be negative, so only the upper bound of 15 needs checking.
            if (modbusFunction > 15)
            {
                throw new System.ArgumentOutOfRangeException(nameof(modbusFunction));
            }

            VariableAddress = variableAddress;
            VariableType = variableType;
            ModbusFunction = modbusFunction;
            Period = period;
            ControlVariableAddress = controlVariableAddress;
            ByChanging = byChanging;
            RegisterNumber = registerNumber;
            BitNumber = bitNumber;
        }

        /// <summary>
        /// ByChanging is not yielded, so two requests that differ only in that flag compare equal.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return VariableAddress;
            yield return Period;
            yield return ControlVariableAddress;
            yield return RegisterNumber;
            yield return BitNumber;
            yield return ModbusFunction;
            yield return VariableType;
        }
    }
}
