using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Элемент конфигурации управляемого контроллера.
    /// </summary>
    public sealed class ConfigurationItem
    {
        /// <summary>
        /// Description and version are fixed at construction; only the slot number can change
        /// later.
        /// </summary>
        private readonly DeviceDescription _deviceDescription;
        private readonly string _deviceVersion;
        private uint _slotNumber;

        /// <summary>
        /// Номер секции.
        /// </summary>
        public uint SlotNumber
        {
            get => _slotNumber;
            set => _slotNumber = value;
        }

        /// <summary>
        /// Получает описание управляемого контроллера.
        /// </summary>
        public DeviceDescription DeviceDescription => _deviceDescription;

        /// <summary>
        /// Получает версию управляемого контроллера.
        /// </summary>
        public string DeviceVersion => _deviceVersion;

        public ConfigurationItem(DeviceDescription deviceDescription, string deviceVersion)
        {
            _deviceDescription = deviceDescription;
            _deviceVersion = deviceVersion;
        }

        /// <summary>
        /// Возвращает строковое представление текущего объекта.
        /// </summary>
        /// <returns>Строковое представление текущего объекта.</returns>
        public override string ToString()
        {
            // For example, a description whose Dev is "A", version "1.0" and slot 2 gives "A 1.0
            // 2".
            return _deviceDescription.Dev + " " + _deviceVersion + " " + _slotNumber;
        }
    }
}
