/*
 * Builds the Modbus master configuration file from the remote slave devices, their remote
 * variables and the main device family's interfaces, and writes it as bytes in code page 1251.
 * Generate loads the interface list and the master Modbus container name, converts each device
 * model into a SlaveDevice with its MasterRequest list, and hands both to MasterModbusPacker. The
 * packed records are joined with a NUL character, and one more NUL is appended at the end.
 * Generate returns without writing when there is no master container, no device or no interface.
 */
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    /// <summary>
    /// Сборка файла Master.dat
    /// </summary>
    internal sealed class GenerateMasterDatFile
    {
        #region CONSTANTS

        /// <summary>
        /// Separates packed records in the output, and also follows the last record, so N records
        /// give N separators.
        /// </summary>
        internal const char DeviceSeparator = '\0';

        #endregion

        #region INITIALS
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="writeDataToFileService">Сервис записи данных в файл</param>
        public GenerateMasterDatFile(IWriteToFileService writeDataToFileService)
        {
            _writeDataToFileService = writeDataToFileService;
        }

        #endregion

        #region FIELDS

        private readonly IWriteToFileService _writeDataToFileService;
        /// <summary>
        /// Holds the repository from the most recent Generate call; it is overwritten on every
        /// call.
        /// </summary>
        private IRemoteSlaveDeviceModelRepository _deviceModelRepository;

        #endregion

        #region METHODS

        /// <summary>
        /// Сборка файла
        /// </summary>
        /// <param name="deviceModelRepository">Репозиторий-удаленных устройств</param>
        /// <param name="containerRepository">Репозиторий-контейнеров</param>
        /// <param name="masterContainerNodeRepository">Репозиторий-узлов контейнера Modbus-шлюза</param>
        /// <param name="variableInfoRepository">Репозиторий-информации о переменных</param>
        /// <param name="deviceDescriptionRepository">Репозиторий-шаблонов устройства</param>
        internal async Task Generate(IRemoteSlaveDeviceModelRepository deviceModelRepository, IContainerRepository containerRepository, IMasterContainerNodeRepository masterContainerNodeRepository, IVariableInfoRepository variableInfoRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            _deviceModelRepository = deviceModelRepository;
            var ContainersVer2System = deviceDescriptionRepository.LoadMainDeviceFamily();  
            if(ContainersVer2System == null)
            {
                // A missing device family ends generation with an exception, while the
                // missing-container and empty-list cases below end it silently.
                throw new ArgumentNullException("deviceFamily");
            }
            List<InterfaceDescription> interfaceDescriptions = ContainersVer2System.DeviceInterfaces;
            // SingleOrDefault gives null when no master container exists, and it throws when more
            // than one matches the specification.
            string filename = containerRepository.LoadContainersBySpecification(DomainLayer.ContainersVer2.Specifications.MasterModbusContainerSpecification.Instance).SingleOrDefault()?.Name;
            if (filename == null)
            {
                return;
            }
            // Every device model becomes a SlaveDevice here, before the interface list is checked,
            // so lookup failures inside the conversion can surface even when no file is written.
            List<SlaveDevice> slaveDevices = _deviceModelRepository.GetAll().Select(item => CreateFromModel(item, variableInfoRepository, masterContainerNodeRepository)).ToList();
            if (slaveDevices.Count == 0)
            {
                return;
            }
            List<DeviceInterface> deviceInterfaces = interfaceDescriptions.Select(description => new DeviceInterface(description.Name, description.InputNumber)).ToList();
            if (deviceInterfaces.Count == 0)
            {
                return;
            }
            // The strings come back lazily, so the packer's range checks and exceptions run while
            // string.Join enumerates them on the next line.
            IEnumerable<string> packMasterMode = MasterModbusPacker.PackMasterMode(new DeviceMasterMode(slaveDevices, deviceInterfaces, 32));
            byte[] rowDataMaster = Encoding.GetEncoding(1251).GetBytes(string.Join(DeviceSeparator.ToString(), packMasterMode) + DeviceSeparator);
            // The file is named after the master container and gets the ".dat_simple" extension in
            // the device bin folder.
            await _writeDataToFileService.WriteAsync(rowDataMaster, Path.Combine(MelviDexFolderPath.MelviDexBinDevicePath, filename + ".dat_simple")).WithAggregatedExceptions();
        }

        #endregion

        /// <summary>
        /// Copies the connection settings from the model and packs its two word-order flags into
        /// one byte-order code.
        /// </summary>
        private static SlaveDevice CreateFromModel(RemoteSlaveDeviceModel deviceModel, IVariableInfoRepository variableInfoRepository, IMasterContainerNodeRepository masterContainerNodeRepository)
        {
            var slaveDevice = new SlaveDevice(Convert.ToInt32(deviceModel.Address),
                                            deviceModel.InterfaceName,
                                            deviceModel.InterfaceType,
                                            deviceModel.IpAddress,
                                            deviceModel.Port,
                                            deviceModel.Protocol,
                                            deviceModel.ResponseTimeout,
                                            CreateMasterRequests(deviceModel.GetDeviceVariables().OfType<RemoteVariableModel>(), variableInfoRepository, masterContainerNodeRepository),
                                            deviceModel.AttemptCount,
                                            ConvertToByteOrder(deviceModel.IsElderRegForward, deviceModel.IsElderByteForward));
            return slaveDevice;
        }

        /// <summary>
        /// Runs as an iterator, so the repository lookups happen only when the resulting sequence
        /// is enumerated. Variables whose info is not a RemoteNetworkVariableInfo are skipped, and
        /// a remote variable without a container node raises InvalidOperationException.
        /// </summary>
        private static IEnumerable<MasterRequest> CreateMasterRequests(IEnumerable<RemoteVariableModel> variableModels, IVariableInfoRepository variableInfoRepository, IMasterContainerNodeRepository masterContainerNodeRepository)
        {
            foreach (var variableModel in variableModels)
            {
                var variableInfo = variableInfoRepository.GetByUniqueId(variableModel.VariableId) as RemoteNetworkVariableInfo;
                if (variableInfo == null)
                {
                    continue;
                }
                var node = masterContainerNodeRepository.GetByRemoteVariable(variableInfo) ?? throw new InvalidOperationException();
                // The value -1 marks "no command variable"; PackMasterRequest writes a "C_" record
                // only for addresses of 0 or more.
                int controlVariableAddress = variableModel.VariableAsCommand != Guid.Empty ? GetAddress(variableModel) : -1;
                yield return new MasterRequest(node.VariableAddress,
                                               node.VariableType,
                                               ConvertModbusFunction(RemoteVariableData.ConvertModbusFunctionFrom(variableModel.ReadFunction, variableModel.WriteFunction)),
                                               Convert.ToInt32(variableModel.Register),
                                               Convert.ToInt32(variableModel.Bit),
                                               Period.FromValue(variableModel.Period),
                                               controlVariableAddress,
                                               variableModel.ByChanging);
                
                int GetAddress(RemoteVariableModel model)
                {
                    BaseVariableInfo actionVariableInfo = variableInfoRepository.GetByUniqueId(model.VariableAsCommand);
                    // If the command variable's info is not found, the address falls back to -1 as
                    // well.
                    return actionVariableInfo == null ? -1 : masterContainerNodeRepository.GetByVariableAsCommand(actionVariableInfo).VariableAddress;
                }
            }
        }

        /// <summary>
        /// Register order is bit 1 and byte order is bit 0: (false,false) gives 0, (false,true)
        /// gives 1, (true,false) gives 2 and (true,true) gives 3.
        /// </summary>
        private static int ConvertToByteOrder(bool isElderRegForward, bool isElderByteForward)
        {
            if (!isElderRegForward)
            {
                return isElderByteForward ? 1 : 0;
            }
            return isElderByteForward ? 3 : 2;
        }

        /// <summary>
        /// Maps Modbus functions 0x01–0x06 to 0–5, 0x0F to 0xE and 0x10 to 0xF, so every code fits
        /// the single hex digit the packer writes; any other function throws NotSupportedException.
        /// </summary>
        private static byte ConvertModbusFunction(RemoteVariableData.ModbusFunction function)
        {
            return function switch
            {
                RemoteVariableData.ModbusFunction.OxO1 => 0,
                RemoteVariableData.ModbusFunction.OxO2 => 1,
                RemoteVariableData.ModbusFunction.OxO3 => 2,
                RemoteVariableData.ModbusFunction.OxO4 => 3,
                RemoteVariableData.ModbusFunction.OxO5 => 4,
                RemoteVariableData.ModbusFunction.OxO6 => 5,
                RemoteVariableData.ModbusFunction.OxOf => 0xE,
                RemoteVariableData.ModbusFunction.Ox1O => 0xF,
                _ => throw new NotSupportedException()
            };
        }
    }
}
