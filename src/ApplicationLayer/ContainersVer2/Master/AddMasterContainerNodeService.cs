/*
 * Turns program variables exchanged over Modbus into master-container nodes and hands each one to
 * the node repository together with the variable's location. Each node gets a generated name, a
 * variable type and an address in either the input or the output buffer. Two running cursors, one
 * per buffer, hold the next free byte. Every allocation pads the cursor for alignment and then
 * moves it past the variable, so the addresses depend on the order in which the Add methods are
 * called on one instance. Remote variables are sized by their register count, while command
 * variables always go to the input buffer with their template type.
 */
using System;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public sealed class AddMasterContainerNodeService : IAddMasterContainerNodeToRepositoryService
{
    /// <summary>
    /// Next free byte in the input buffer; it starts at the constructor's input offset and only
    /// grows as GetInputAddress hands out addresses, just as the output cursor below does for
    /// GetOutputAddress.
    /// </summary>
    private int _currentInputAddress;
    private int _currentOutputAddress;

    /// <summary>
    /// Read once from the device architecture of the program's generator and passed to every
    /// address allocation of both buffers.
    /// </summary>
    private readonly int _architectureAlignment;
    private readonly ProgramCode _program;
    private readonly IMasterContainerNodeRepository _nodeRepository;
    private readonly ISpecification<RemoteNetworkVariableInfo> _writeSpecification;
    private readonly ISpecification<RemoteNetworkVariableInfo> _readSpecification;

    internal AddMasterContainerNodeService(ProgramCode program, IMasterContainerNodeRepository nodeRepository,
                                           int inputAreaOffset = 0, int outputAreaOffset = 0)
    {
        _program = program ?? throw new ArgumentNullException(nameof(program));
        _nodeRepository = nodeRepository;

        _currentInputAddress  = inputAreaOffset;
        _currentOutputAddress = outputAreaOffset;

        _architectureAlignment = _program.Generator.DeviceDescription.Architecture.Alignment;

        // The write specification decides the direction: a variable it accepts becomes an input
        // node, and one accepted only by the read specification becomes an output node.
        _writeSpecification = new WriteToVariableByModbusSpecification();
        _readSpecification  = new ReadFromVariableByModbusSpecification();
    }

    public void AddByRemoteVariable(RemoteNetworkVariableInfo variableInfo)
    {
        var variable = variableInfo.GetRealVariable(_program);

        // Only variables in temporary storage can back a master node; any other storage type is
        // rejected with an exception rather than skipped.
        if(variable.Template.StorageType != StorageType.TemporaryStorage)
        {
            throw new RemoteVariableNotBelongTemporalStorageException();
        }

        var registerPoint = variableInfo.VariableModel;

        // Not satisfy conditions
        if(!(_readSpecification.IsSatisfied(variableInfo) || _writeSpecification.IsSatisfied(variableInfo)))
        {
            return;
        }

        // When both specifications match, the write check wins and the node is placed in the input
        // buffer.
        var nodeIsInput = _writeSpecification.IsSatisfied(variableInfo);

        var remoteDeviceDescriptor = registerPoint.DeviceModelInfo as RemoteSlaveDeviceModel ??
                                     throw new InvalidOperationException();

        var nodeName = nodeIsInput
                           ? GetInputNodeValue(registerPoint, remoteDeviceDescriptor)
                           : GetOutputNodeValue(registerPoint, remoteDeviceDescriptor);

        // The template type is narrowed by register count, so a LongWord mapped to a single
        // register takes only a Word's size in the buffer.
        var variableType = GetVariableTypeBasingOnRegisterCount(variable.Template.ValueType,
                                                                variableInfo.VariableModel.GetRegisterCount());

        var variableSize = Architecture.SizeOf(variableType);

        // The address comes from the buffer that matches the direction, and that buffer's cursor
        // moves forward here, before the node reaches the repository.
        var address = nodeIsInput
                          ? GetInputAddress(variableSize, _architectureAlignment)
                          : GetOutputAddress(variableSize, _architectureAlignment);

        var nodeThatDescribesVariable = NodeThatDescribeVariable.ForMasterContainer(nodeName,
                                                                                    address,
                                                                                    variableType,
                                                                                    nodeIsInput,
                                                                                    variableInfo.DefaultValue.Value);

        var location = VariableLocation.FromVariable(variable);

        _nodeRepository.AddNode(nodeThatDescribesVariable, location);
    }

    public void AddByVariableAsCommand(BaseVariableInfo variableInfo)
    {
        // At least one master Modbus reference must write; if there are no such references at all,
        // All is true over the empty sequence and the method throws.
        if(variableInfo.GetReferences().OfType<VariableReferenceFromMasterModbus>().All(item => item.ReferenceAction != ReferenceAction.Write))
        {
            throw new InvalidOperationException();
        }

        var variable = variableInfo.GetRealVariable(_program) ?? throw new InvalidOperationException();

        var nodeName = GetInputNodeValue(variable);
        var variableSize = Architecture.SizeOf(variable.Template.ValueType);
        // Command variables always use the input buffer and their template type, with no
        // register-count narrowing.
        var address = GetInputAddress(variableSize, _architectureAlignment);

        var nodeThatDescribesVariable =
            NodeThatDescribeVariable.ForMasterContainer(nodeName, address, variable.Template.ValueType, true, null);

        var location = VariableLocation.FromVariable(variable);

        // The address is reserved before this check, so a variable whose location is already
        // present still moves the input cursor forward even though no node is added.
        if(_nodeRepository.ContainsByVariableLocation(location))
        {
            return;
        }

        _nodeRepository.AddNode(nodeThatDescribesVariable, location);
    }

    #region Методы для вычисления свободного участка буфера

    /// <summary>
    /// Достаем свободный адрес для размещения переменной в буфере выводов
    /// </summary>
    /// <param name="variableSize"> Размер переменной </param>
    /// <param name="alignment"> Выравнивание в плате </param>
    /// <returns></returns>
    private int GetOutputAddress(int variableSize, int alignment)
    {
        // For example, with the cursor at 6, a 4-byte variable and GetPadding returning 2, the
        // result is 8 and the cursor becomes 12.
        var padding = Bingo.GetPadding(_currentOutputAddress, variableSize, alignment);

        var result = _currentOutputAddress + padding;

        _currentOutputAddress = result + variableSize;

        return result;
    }

    /// <summary>
    /// Достаем свободный адрес для размещения переменной в буфере входов
    /// </summary>
    /// <param name="variableSize"> Размер переменной </param>
    /// <param name="alignment"> Выравнивание в плате </param>
    /// <returns></returns>
    private int GetInputAddress(int variableSize, int alignment)
    {
        // Same arithmetic as GetOutputAddress but on the input cursor, so the two buffers are
        // allocated independently of each other.
        var padding = Bingo.GetPadding(_currentInputAddress, variableSize, alignment);

        var result = _currentInputAddress + padding;

        _currentInputAddress = result + variableSize;

        return result;
    }

    #endregion

    #region Методы для вычисления имени узла

    /// <summary>
    /// Joins the device prefix, an underscore and "IN" with the register, or with
    /// "r&lt;register&gt;b&lt;bit&gt;" for bit variables; for example, register 5 bit 3 gives the
    /// suffix "_INr5b3".
    /// </summary>
    private static string GetInputNodeValue(IRs485VariableInfo variableModel, RemoteSlaveDeviceModel deviceModel)
    {
        return GetInterfaceFullName(deviceModel) + '_' +
               (variableModel.Type is Rs485VariableType.Bit
                    ? $"{"IN"}r{variableModel.Register}b{variableModel.Bit}"
                    : $"{"IN"}{variableModel.Register}");
    }

    /// <summary>
    /// Mirrors GetInputNodeValue with "OUT", so the same register gets distinct names for the two
    /// directions.
    /// </summary>
    private static string GetOutputNodeValue(IRs485VariableInfo variableModel, RemoteSlaveDeviceModel deviceModel)
    {
        return GetInterfaceFullName(deviceModel) + '_' +
               (variableModel.Type is Rs485VariableType.Bit
                    ? $"{"OUT"}r{variableModel.Register}b{variableModel.Bit}"
                    : $"{"OUT"}{variableModel.Register}");
    }

    private static string GetInterfaceFullName(RemoteSlaveDeviceModel deviceModel)
    {
        // RS485 names hold the interface name and the slave address, and Ethernet names add the IP
        // address and the port in hexadecimal, so port 502 becomes "1F6". Any other interface type
        // throws NotSupportedException.
        var nodeName = deviceModel.InterfaceType switch
                       {
                           InterfaceType.RS485    => $"{GetInterfaceName(deviceModel)}_ADDR{deviceModel.Address}",
                           InterfaceType.Ethernet => $"{GetInterfaceName(deviceModel)}_ADDR{deviceModel.Address}_IP{GetIpAddress(deviceModel)}_PORT{deviceModel.Port:X}",
                           _                      => throw new NotSupportedException($"{deviceModel.Name} - {deviceModel.InterfaceType}")
                       };

        return nodeName;

        #region Методы для получения информации

        static string GetInterfaceName(RemoteSlaveDeviceModel device)
        {
            // Spaces and hyphens are removed and the result is upper-cased with the invariant
            // culture, so the name does not depend on the current locale.
            return new System.Text.StringBuilder(device.InterfaceName)
                  .Replace(" ", string.Empty)
                  .Replace("-", string.Empty)
                  .ToString()
                  .ToUpper(System.Globalization.CultureInfo.InvariantCulture);
        }

        static string GetIpAddress(RemoteSlaveDeviceModel device)
        {
            // Only the first four bytes are printed, each as two uppercase hex digits, so a byte
            // of 10 becomes "0A".
            var bytes = device.IpAddress.GetAddressBytes();

            return $"{bytes[0]:X2}{bytes[1]:X2}{bytes[2]:X2}{bytes[3]:X2}";
        }

        #endregion
    }


    /// <summary>
    /// Command node names are built from the variable id, so id 7 gives "VAR_IN7".
    /// </summary>
    private static string GetInputNodeValue(BaseVariable variable) =>
        $"{"VAR_IN"}{variable.Id}";

    #endregion

    /// <summary>
    /// Тип переменной уточняется по количеству регистров, которые она занимает в Modbus-протоколе
    /// </summary>
    /// <param name="variableType"> Тип переменной </param>
    /// <param name="registerCount"> Количество регистров занимаемых переменной </param>
    /// <returns></returns>
    private static VariableType GetVariableTypeBasingOnRegisterCount(
        VariableType variableType, int registerCount)
    {
        // Only LongWord is narrowed: one register gives Word, two keep LongWord, and any other
        // count throws NotSupportedException. Every other type is returned unchanged.
        return variableType switch
               {
                   VariableType.LongWord =>
                       registerCount switch
                       {
                           1 => VariableType.Word,
                           2 => VariableType.LongWord,
                           _ => throw new NotSupportedException()
                       },
                   _ => variableType
               };
    }
}
