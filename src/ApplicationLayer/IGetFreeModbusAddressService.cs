using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.ApplicationLayer;

/// <summary>
/// Сервис по поиску свободного адреса для размещения новой переменной
/// </summary>
public interface IGetFreeModbusAddressService {
    /// <summary>
    /// Ищет адрес, по которому можно разместить новую переменную для СВОЕГО устройства
    /// </summary>
    /// <param name="variableType">Тип переменной модбас</param>
    /// <param name="variableDatas">Переменные модбас</param>
    /// <param name="storages">Распределение памяти</param>
    /// <param name="register">Регистр</param>
    /// <param name="bit">Бит (если есть)</param>
    bool GetForSelfDevice(VariableType variableType, IEnumerable<NetworkVariableData> variableDatas,
        IEnumerable<StorageDescription> storages, out uint register, out uint bit);

    /// <summary>
    /// Ищет адрес, по которому можно разместить новую переменную для УДАЛЕННОГО устройства
    /// </summary>
    /// <param name="variableType">Тип переменной модбас</param>
    /// <param name="variableDatas">Переменные модбас</param>
    /// <param name="storages">Распределение памяти</param>
    /// <param name="register">Регистр</param>
    /// <param name="bit">Бит (если есть)</param>
    bool GetForRemoteDevice(VariableType variableType, IEnumerable<NetworkVariableData> variableDatas,
        IEnumerable<StorageDescription> storages, out uint register, out uint bit);
}
