using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Хранилище с записями о дополнительных файлах прошивки.
/// </summary>
public interface IAdditionalFileRecordRepository {
    /// <summary>
    /// Все записи в хранилище.
    /// </summary>
    IEnumerable<AdditionalFileRecord> GetAllRecords();

    /// <summary>
    /// Добавить запись к хранилищу.
    /// </summary> 
    void AddRecord(AdditionalFileRecord record);
}
