/*
 * Holds the Master Modbus command processor behind a Lazy, so the processor is created only on
 * first use. Also provides a conversion from relay variable types to Master Modbus message
 * variable types.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer;
using System;
using Messages = MasterModbus.Messages;
using VariableType = Owen.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    internal sealed class MasterModbusOutputAdapter : IMasterModbusOutputAdapter
    {
        /// <summary>
        /// The Master Modbus command processor <see cref="MasterModbusHost"/>.
        /// </summary>
        private readonly Lazy<ICommandProcessor> _masterCommandProcessor;

        public MasterModbusOutputAdapter(Func<ICommandProcessor> masterCommandProcessorLoader)
        {
            // The loader is not called until the Value is first read. With Lazy's default
            // thread-safety mode, it runs at most once, and that result, or the exception it
            // throws, is cached.
            _masterCommandProcessor = new Lazy<ICommandProcessor>(masterCommandProcessorLoader);
        }

        internal static Messages.VariableType ConvertTo(VariableType variableType)
        {
            // Undefined maps to Undefined. Invalid, and any value not listed in the switch, throws
            // NotSupportedException, so callers must pass one of the listed types.
            switch (variableType)
            {
                case VariableType.Condensed:
                    return Messages.VariableType.Word;

                case VariableType.Word:
                    return Messages.VariableType.Long;

                case VariableType.Long:
                    return Messages.VariableType.Float;

                case VariableType.Undefined:
                    return Messages.VariableType.Undefined;

                case VariableType.Invalid:
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
