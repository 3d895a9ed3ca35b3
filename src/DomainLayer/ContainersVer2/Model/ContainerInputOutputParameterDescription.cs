using Owen.ExternalInterfaces.Interfaces;
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Представляет исчерпывающее описание входного или
    /// выходного параметра контейнера.
    /// </summary>
    [Serializable]
    public class ContainerInputOutputParameterDescription : IContainerInputOutputParameterDescription
    {
        /// <summary>
        /// The fields are readonly and set only in constructors or init accessors, so an instance
        /// cannot change after it is built.
        /// </summary>
        private readonly string _name;
        private readonly string _containerName;
        private readonly string _defaultValue;
        private readonly int _uniqueId;
        private readonly string _minValue;
        private readonly string _maxValue;
        private readonly string _propertyName;

        /// <summary>
        /// Возвращает или задает максимальное значение параметра.
        /// </summary>
        public string MaxValue { get => _maxValue; init => _maxValue = value; }

        /// <summary>
        /// Возвращает или задает минимальное значение параметра. 
        /// </summary>
        public string MinValue { get => _minValue; init => _minValue = value; }

        /// <summary>
        /// Возвращает или задает уникальный идентификатор параметра.
        /// </summary>
        public int UniqueId { get => _uniqueId; init => _uniqueId = value; }

        /// <summary>
        /// Возвращает или задает значение по умолчанию.
        /// </summary>
        public string DefaultValue { get => _defaultValue; init => _defaultValue = value; }

        /// <summary>
        /// Возвращает или задает имя контейнера.
        /// </summary>
        public string ContainerName { get => _containerName; init => _containerName = value; }

        /// <summary>
        /// Property name of the parameter. It defaults to "M0x06" in the constructor with
        /// parameters, but is null when the parameterless constructor is used without an
        /// initializer.
        /// </summary>
        public string PropertyName { get => _propertyName; init => _propertyName = value; }

        /// <summary>
        /// Возвращает или задает имя параметра.
        /// </summary>
        public string Name { get => _name; init => _name = value; }

        /// <summary>
        /// Создаёт экземпляр класса.
        /// </summary>
        public ContainerInputOutputParameterDescription()
        {

        }

        /// <summary>
        /// Создаёт экземпляр класса.
        /// </summary>
        /// <param name="name">Имя параметра.</param>
        /// <param name="containerName">Имя контейнера.</param>
        /// <param name="defaultValue">Значение по-умолчанию.</param>
        /// <param name="uniqueId">Уникальный идентификатор.</param>
        /// <param name="minValue">Минимальное значение.</param>
        /// <param name="maxValue">Максимальное значение.</param>
        public ContainerInputOutputParameterDescription(string name, string containerName, string defaultValue, int uniqueId,
            string minValue, string maxValue, string propertyName = "M0x06")
        {
            _name = name;
            _containerName = containerName;
            _defaultValue = defaultValue;
            _uniqueId = uniqueId;
            _minValue = minValue;
            _maxValue = maxValue;
            _propertyName = propertyName;
        }
    }
}
