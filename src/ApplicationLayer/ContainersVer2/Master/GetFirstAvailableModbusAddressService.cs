/*
 * Finds a free register and bit for a remote device variable by delegating to the free-address
 * service with a single storage area that starts at register 0 and spans maxRegisterCount
 * registers; the result and the out values come straight from that service.
 */
using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master
{
    /// <summary>
    /// Первый свободный Modbus-адрес
    /// </summary>
    internal sealed class GetFirstAvailableModbusAddressService: IGetFirstAvailableModbusAddressService
    {
        private readonly IGetFreeModbusAddressService _getFreeModbusAddressService;

        public GetFirstAvailableModbusAddressService(IGetFreeModbusAddressService freeModbusAddressService)
        {
            _getFreeModbusAddressService = freeModbusAddressService;
        }

        public bool ByVariableType(VariableType variableType, IEnumerable<NetworkVariableData> networkVariableDatas,
            int maxRegisterCount, out uint register, out uint bit)
        {
            return _getFreeModbusAddressService
                .GetForRemoteDevice(variableType, networkVariableDatas, GetStorageDescription(maxRegisterCount), out register, out bit);
        }

        /// <summary>
        /// For maxRegisterCount 100, the only allowed range is registers 0 to 99.
        /// </summary>
        private static IEnumerable<StorageDescription> GetStorageDescription(int maxRegisterCount)
        {
            return new []
            {
                new StorageDescription(new [] {new AddressOutside{AddressRegister = "0", Count = maxRegisterCount}})
            };
        }
    }
}
