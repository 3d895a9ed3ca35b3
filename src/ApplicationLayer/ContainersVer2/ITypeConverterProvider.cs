using System.Collections.Generic;
using System.ComponentModel;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Интерфейс сервиса обеспечения типовых конвертеров.
/// </summary>
public interface ITypeConverterProvider
{
    /// <summary>
    /// Получить по типу данных параметра.
    /// </summary>
    /// <param name="dataType">Тип данных параметра.</param>
    /// <param name="descriptorSection">Секция параметра.</param>
    /// <param name="parameterType">Тип параметра.</param>
    /// <param name="enumStrings">Перечислимое строк.</param>
    /// <param name="codePage">Кодовая страница для строковых параметров.</param>
    TypeConverter GetByParameterDataType(DataType dataType, DescriptorSection descriptorSection, ParameterType parameterType,
        IEnumerable<string> enumStrings, int codePage);
}
