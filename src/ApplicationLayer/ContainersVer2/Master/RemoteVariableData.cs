/*
 * Immutable snapshot of one remote variable for the application layer, with conversions between
 * the domain's separate read and write function enums and a single combined ModbusFunction value.
 * FromModel builds the snapshot through ConvertModbusFunctionFrom. GetRs485ReadFunction and
 * GetRs485WriteFunction split a combined value back into a read/write pair.
 */
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using System;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    public sealed class RemoteVariableData
    {
        /// <summary>
        /// One value stands for either a read function or a write function, so a variable carries
        /// at most one of them. None means neither.
        /// </summary>
        public enum ModbusFunction
        {
            None,
            OxO1,
            OxO2,
            OxO3,
            OxO4,
            OxO5,
            OxO6,
            Ox1O,
            OxOf
        }

        public ModbusFunction Function { get; }
        public Guid VariableUniqueId { get; }
        public string Name { get; }
        public VariableType VariableType { get; }
        public uint Register { get; }
        public uint Bit { get; }
        public string Comment { get; }
        public int Period { get; }
        public Guid VariableAsCommand { get; }
        public bool ByChanging { get; }
        public int RegisterCount { get; }

        internal RemoteVariableData(Guid uniqueId, string name, VariableType variableType, uint register, uint bit, string comment, ModbusFunction function, int period,
            Guid variableAsCommand, bool byChanging, int registerCount)
        {
            VariableUniqueId = uniqueId;
            Name = name;
            VariableType = variableType;
            Register = register;
            Bit = bit;
            Comment = comment;
            Function = function;
            Period = period;
            VariableAsCommand = variableAsCommand;
            ByChanging = byChanging;
            RegisterCount = registerCount;
        }

        internal static RemoteVariableData FromModel(RemoteVariableModel model)
        {
            if (model == null)
                throw new ArgumentNullException(nameof(model));
            // The model's read and write functions are folded into one Function value. A model
            // with both set throws NotSupportedException here.
            return new RemoteVariableData(model.UniqueId, model.Name, model.Type, model.Register, model.Bit,
                model.Comment, ConvertModbusFunctionFrom(model.ReadFunction, model.WriteFunction),
                model.Period, model.VariableAsCommand, model.ByChanging, model.RegisterCount);
        }

        public static ModbusFunction ConvertModbusFunctionFrom(Rs485ReadFunction readFunction,
            Rs485WriteFunction writeFunction)
        {
            Rs485ReadFunction function;

            function = readFunction;
            // With no write function, the read function decides: F03 gives OxO3, and NoFunction
            // for both gives None.
            if (writeFunction == Rs485WriteFunction.NoFunction)
            {
                if (function == Rs485ReadFunction.NoFunction) return ModbusFunction.None;
                return function switch
                {
                    Rs485ReadFunction.F01 => ModbusFunction.OxO1,
                    Rs485ReadFunction.F02 => ModbusFunction.OxO2,
                    Rs485ReadFunction.F03 => ModbusFunction.OxO3,
                    Rs485ReadFunction.F04 => ModbusFunction.OxO4,
                    Rs485ReadFunction.NoFunction => ModbusFunction.None,
                    _ => throw new NotSupportedException()
                };
            }

            // A write function rules out a read function. For example, F05 paired with any read
            // function other than NoFunction throws.
            if (function != Rs485ReadFunction.NoFunction)
                throw new NotSupportedException();

            // For example, NoFunction paired with F16 yields Ox1O. A write function outside F05,
            // F06, F15 and F16 throws.
            return writeFunction switch
            {
                Rs485WriteFunction.F05 => ModbusFunction.OxO5,
                Rs485WriteFunction.F06 => ModbusFunction.OxO6,
                Rs485WriteFunction.F15 => ModbusFunction.OxOf,
                Rs485WriteFunction.F16 => ModbusFunction.Ox1O,
                _ => throw new NotSupportedException()
            };
        }

        internal static Rs485ReadFunction GetRs485ReadFunction(ModbusFunction function)
        {
            // Write-only values and None give NoFunction. Together with GetRs485WriteFunction,
            // every combined value splits back into a pair that ConvertModbusFunctionFrom accepts.
            return function switch
            {
                ModbusFunction.OxO1 => Rs485ReadFunction.F01,
                ModbusFunction.OxO2 => Rs485ReadFunction.F02,
                ModbusFunction.OxO3 => Rs485ReadFunction.F03,
                ModbusFunction.OxO4 => Rs485ReadFunction.F04,
                _ => Rs485ReadFunction.NoFunction
            };
        }

        internal static Rs485WriteFunction GetRs485WriteFunction(ModbusFunction function)
        {
            return function switch
            {
                ModbusFunction.OxO5 => Rs485WriteFunction.F05,
                ModbusFunction.OxO6 => Rs485WriteFunction.F06,
                ModbusFunction.OxOf => Rs485WriteFunction.F15,
                ModbusFunction.Ox1O => Rs485WriteFunction.F16,
                _ => Rs485WriteFunction.NoFunction
            };
        }
    }
}
