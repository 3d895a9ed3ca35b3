/*
 * Converts slave device data between the ProgramRelayFbd.Messages form and the domain
 * SlaveDeviceData in both directions, field by field, with private switch helpers translating the
 * Modbus protocol and interface type enums. Every switch lists its known members and throws
 * NotSupportedException for any other value, so a member added to either enum must be added to
 * both directions before a round trip works.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;

internal sealed class RemoteSlaveDeviceTranslator
{
    /// <summary>
    /// The protocol argument picks the private FromLogicContext overload by its parameter type.
    /// Convert.ToUInt32 throws OverflowException for a negative message address such as -1.
    /// </summary>
    internal static SlaveDeviceData FromLogicContext(ProgramRelayFbd.Messages.SlaveDeviceData data)
    {
        return new(data.UniqueId,
            data.Name,
            From(data.InterfaceType),
            data.InterfaceName,
            Convert.ToUInt32(data.Address),
            data.Comment,
            data.AttemptCount,
            FromLogicContext(data.Protocol),
            data.IpAddress,
            data.Port,
            data.IsElderByteForward,
            data.IsElderRegisterForward,
            data.ResponseTimeout,
            data.Variables);
    }

    internal static ProgramRelayFbd.Messages.SlaveDeviceData ToMessageData(SlaveDeviceData data)
    {
        // Named arguments let the fields appear in a different order from the constructor.
        // Convert.ToInt32 throws OverflowException for an address above int.MaxValue.
        return new(uniqueId: data.UniqueId,
            name: data.Name,
            interfaceType: To(data.InterfaceType),
            protocol: ToModbusProtocol1(data.Protocol),
            address: Convert.ToInt32(data.Address),
            interfaceName: data.InterfaceName,
            attemptCount: data.AttemptCount,
            responseTimeout: data.ResponseTimeout,
            ipAddress: data.IpAddress,
            port: data.Port,
            comment: data.Comment,
            isElderRegisterForward: data.IsElderRegisterForward,
            isElderByteForward: data.IsElderByteForward,
            variables: data.Variables);
    }
    
    private static ModbusProtocol FromLogicContext(ProgramRelayFbd.Messages.ModbusProtocol protocol)
    {
        return protocol switch
        {
            ProgramRelayFbd.Messages.ModbusProtocol.Ascii => ModbusProtocol.Ascii,
            ProgramRelayFbd.Messages.ModbusProtocol.Rtu => ModbusProtocol.Rtu,
            ProgramRelayFbd.Messages.ModbusProtocol.TcpIp => ModbusProtocol.TcpIp,
            _ => throw new NotSupportedException()
        };
    }
    
    /// <summary>
    /// Same mapping as the protocol FromLogicContext, but from the MasterModbus.Messages protocol
    /// enum.
    /// </summary>
    private static ModbusProtocol FromMasterContext(MasterModbus.Messages.ModbusProtocol protocol)
    {
        return protocol switch
        {
            MasterModbus.Messages.ModbusProtocol.Ascii => ModbusProtocol.Ascii,
            MasterModbus.Messages.ModbusProtocol.Rtu => ModbusProtocol.Rtu,
            MasterModbus.Messages.ModbusProtocol.TcpIp => ModbusProtocol.TcpIp,
            _ => throw new NotSupportedException()
        };
    }
    
    /// <summary>
    /// Inverse of the protocol FromLogicContext, used when building message data.
    /// </summary>
    private static ProgramRelayFbd.Messages.ModbusProtocol ToModbusProtocol1(ModbusProtocol protocol)
    {
        return protocol switch
        {
            ModbusProtocol.Ascii => ProgramRelayFbd.Messages.ModbusProtocol.Ascii,
            ModbusProtocol.Rtu => ProgramRelayFbd.Messages.ModbusProtocol.Rtu,
            ModbusProtocol.TcpIp => ProgramRelayFbd.Messages.ModbusProtocol.TcpIp,
            _ => throw new NotSupportedException()
        };
    }
    
    /// <summary>
    /// Only RS485 and Ethernet map; any other interface type throws.
    /// </summary>
    private static InterfaceType From(ProgramRelayFbd.Messages.InterfaceType interfaceType)
    {
        return interfaceType switch
        {
            ProgramRelayFbd.Messages.InterfaceType.RS485 => InterfaceType.RS485,
            ProgramRelayFbd.Messages.InterfaceType.Ethernet => InterfaceType.Ethernet,
            _ => throw new NotSupportedException()
        };
    }

    private static ProgramRelayFbd.Messages.InterfaceType To(InterfaceType interfaceType)
    {
        return interfaceType switch
        {
            InterfaceType.RS485 => ProgramRelayFbd.Messages.InterfaceType.RS485,
            InterfaceType.Ethernet => ProgramRelayFbd.Messages.InterfaceType.Ethernet,
            _ => throw new NotSupportedException()
        };
    }
}
