/*
 * Converts variable descriptions and their enum fields between the relay's own model types and the
 * message types used by the logic and master layers. Record conversions such as ToLogicMessage and
 * FromLogicMessage copy fields across and send the function code and variable type through the
 * enum switches further down. Each enum switch is a one-to-one table whose reverse switch undoes
 * it, so a value survives a round trip. Any enum value left out of a table throws
 * NotSupportedException instead of passing through unchanged.
 */
using System;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;
using ProgramRelayFbd.Messages;
using VariableData = ProgramRelayFbd.Messages.VariableData;
using VariableType = ProgramRelayFbd.Messages.VariableType;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal static class VariableTranslator
{
    internal static RemoteNetworkVariableData ToLogicMessage(RemoteVariableData data )
    {
        return new RemoteNetworkVariableData(data.VariableUniqueId,
                                             data.Name,
                                             To(data.VariableType),
                                             data.Register,
                                             data.Bit,
                                             data.Comment,
                                             ToLogicMessage(data.Function),
                                             data.Period,
                                             data.RegisterCount,
                                             data.VariableAsCommand,
                                             data.ByChanging);
    }

    internal static RemoteVariableData FromLogicMessage(RemoteNetworkVariableData data)
    {
        return new RemoteVariableData(data.UniqueId,
                                      data.NameVariable, 
                                      From(data.Type),
                                      data.Register,
                                      data.Bit,
                                      data.Comment,
                                      FromLogicMessage(data.Function),
                                      data.Period,
                                      data.VariableAsCommand,
                                      data.ByChanging,
                                      data.RegisterCount);
    }

    public static ProgramRelayFbd.Messages.ModbusFunction ToLogicMessage(this RemoteVariableData.ModbusFunction function)
    {
        return function switch
        {
            RemoteVariableData.ModbusFunction.OxO1 => ProgramRelayFbd.Messages.ModbusFunction.FunctionCoil,
            RemoteVariableData.ModbusFunction.OxO2 => ProgramRelayFbd.Messages.ModbusFunction.FunctionDigitalInput,
            RemoteVariableData.ModbusFunction.OxO3 => ProgramRelayFbd.Messages.ModbusFunction.FunctionHoldingRegister,
            RemoteVariableData.ModbusFunction.OxO4 => ProgramRelayFbd.Messages.ModbusFunction.FunctionInputRegister,
            RemoteVariableData.ModbusFunction.OxO5 => ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteCoil,
            RemoteVariableData.ModbusFunction.OxO6 => ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteHoldingRegister,
            RemoteVariableData.ModbusFunction.OxOf => ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteMultipleCoil,
            RemoteVariableData.ModbusFunction.Ox1O => ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteMultipleHoldingRegister,
            RemoteVariableData.ModbusFunction.None => ProgramRelayFbd.Messages.ModbusFunction.None,
            _ => throw new NotSupportedException()
        };
    }

    internal static RemoteVariableData.ModbusFunction FromLogicMessage(ProgramRelayFbd.Messages.ModbusFunction data)
    {
        return data switch
        {
            ProgramRelayFbd.Messages.ModbusFunction.FunctionHoldingRegister => RemoteVariableData.ModbusFunction.OxO3,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteMultipleHoldingRegister => RemoteVariableData.ModbusFunction.Ox1O,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionCoil => RemoteVariableData.ModbusFunction.OxO1,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionDigitalInput => RemoteVariableData.ModbusFunction.OxO2,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionInputRegister => RemoteVariableData.ModbusFunction.OxO4,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteCoil => RemoteVariableData.ModbusFunction.OxO5,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteHoldingRegister => RemoteVariableData.ModbusFunction.OxO6,
            ProgramRelayFbd.Messages.ModbusFunction.FunctionWriteMultipleCoil => RemoteVariableData.ModbusFunction.OxOf,
            ProgramRelayFbd.Messages.ModbusFunction.None => RemoteVariableData.ModbusFunction.None,
            _ => throw new NotSupportedException()
        };
    }

    internal static RemoteVariableData.ModbusFunction From(MasterModbus.Messages.ModbusFunction data)
    {
        return data switch
        {
            MasterModbus.Messages.ModbusFunction.FunctionHoldingRegister => RemoteVariableData.ModbusFunction.OxO3,
            MasterModbus.Messages.ModbusFunction.FunctionWriteMultipleHoldingRegister => RemoteVariableData.ModbusFunction.Ox1O,
            MasterModbus.Messages.ModbusFunction.FunctionCoil => RemoteVariableData.ModbusFunction.OxO1,
            MasterModbus.Messages.ModbusFunction.FunctionDigitalInput => RemoteVariableData.ModbusFunction.OxO2,
            MasterModbus.Messages.ModbusFunction.FunctionInputRegister => RemoteVariableData.ModbusFunction.OxO4,
            MasterModbus.Messages.ModbusFunction.FunctionWriteCoil => RemoteVariableData.ModbusFunction.OxO5,
            MasterModbus.Messages.ModbusFunction.FunctionWriteHoldingRegister => RemoteVariableData.ModbusFunction.OxO6,
            MasterModbus.Messages.ModbusFunction.FunctionWriteMultipleCoil => RemoteVariableData.ModbusFunction.OxOf,
            MasterModbus.Messages.ModbusFunction.None => RemoteVariableData.ModbusFunction.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Extension that maps the relay's variable types to message types. Bool becomes Bit, Real
    /// becomes Float, and Unknown becomes None, while Dword and Word keep their names. Any other
    /// value throws.
    /// </summary>
    public static VariableType To(this Owen.ProgrammableRelay.VariableType type)
    {
        return type switch
        {
            Owen.ProgrammableRelay.VariableType.Bool => VariableType.Bit,
            Owen.ProgrammableRelay.VariableType.Dword => VariableType.Dword,
            Owen.ProgrammableRelay.VariableType.Real => VariableType.Float,
            Owen.ProgrammableRelay.VariableType.Word => VariableType.Word,
            Owen.ProgrammableRelay.VariableType.Unknown => VariableType.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Inverse of the extension above, so Float maps back to Real and None maps back to Unknown.
    /// </summary>
    internal static Owen.ProgrammableRelay.VariableType From(VariableType type)
    {
        return type switch
        {
            VariableType.Bit => Owen.ProgrammableRelay.VariableType.Bool,
            VariableType.Dword => Owen.ProgrammableRelay.VariableType.Dword,
            VariableType.Float => Owen.ProgrammableRelay.VariableType.Real,
            VariableType.Word => Owen.ProgrammableRelay.VariableType.Word,
            VariableType.None => Owen.ProgrammableRelay.VariableType.Unknown,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Turns a descriptor into VariableData by matching its runtime type. Null is rejected up
    /// front, before any arm runs, and a descriptor of an unlisted type throws
    /// NotSupportedException.
    /// </summary>
    internal static VariableData To(Owen.ProgrammableRelay.IVariableDescriptor variableDescriptor)
    {
        if (variableDescriptor == null)
        {
            throw new System.ArgumentNullException(nameof(variableDescriptor));
        }

        // The first matching arm wins, so reordering arms matters if any of these types share a
        // base. A NetworkVariableInfo typed Dword is reported as Word. For example,
        // Dword→Word→VariableType.Word, while a Real still becomes Float. EmptyVariableInfo always
        // gets Guid.Empty as its id. Only RemoteNetworkVariableInfo carries its Comment, and the
        // other arms pass null.
        return variableDescriptor switch
        {
            VariableInfo m => new VariableData(m.UniqueId, m.NameVariable, To(m.TypeVariable), null),
            NetworkVariableInfo m => new VariableData(m.UniqueId, m.NameVariable, To(m.TypeVariable == Owen.ProgrammableRelay.VariableType.Dword ? Owen.ProgrammableRelay.VariableType.Word : m.TypeVariable), null),
            EmptyVariableInfo m => new VariableData(System.Guid.Empty, m.NameVariable, To(m.TypeVariable), null),
            RemoteNetworkVariableInfo info => new VariableData(info.UniqueId, info.NameVariable, To(info.TypeVariable), info.Comment),
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Builds the network form of an RS-485 variable, keeping its id, name and comment as they are.
    /// The type goes through a To overload chosen by the type of m.Type.
    /// </summary>
    internal static NetworkVariableData To(IRs485VariableInfo m)
    {
        // Convert.ToInt32 narrows Register and Bit to int. For a wider source type, a value
        // outside the Int32 range throws OverflowException rather than wrapping.
        return new NetworkVariableData(m.VariableId, m.Name, To(m.Type), System.Convert.ToInt32(m.Register), System.Convert.ToInt32(m.Bit), m.Comment);
    }
}
