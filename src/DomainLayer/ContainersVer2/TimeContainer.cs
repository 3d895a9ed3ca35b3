/*
 * Holds the Modbus register addresses for reading time, writing time, the time zone and a trigger,
 * plus the value sizes for time read, time write and time zone. All fields are readonly and set
 * once in the constructor, and instances are compared by all seven values listed in
 * GetEqualityAttributes.
 */
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public class TimeContainer : ValueObject<TimeContainer>
    {
        private readonly int _timeWriteValueSize;
        private readonly int _timeReadValueSize;
        private readonly int _timeZoneValueSize;

        private readonly ushort _timeReadModbusRegister;
        private readonly ushort _timeWriteModbusRegister;
        private readonly ushort _timeZoneModbusRegister;
        private readonly ushort _triggerModbusRegister;

        public int TimeWriteValueSize => _timeWriteValueSize;
        public int TimeReadValueSize => _timeReadValueSize;
        public int TimeZoneValueSize => _timeZoneValueSize;

        public ushort TimeReadModbusRegister => _timeReadModbusRegister;
        /// <summary>
        /// Returns the time write register.
        /// </summary>
        public ushort TimeWriteReadModbusRegister => _timeWriteModbusRegister;
        public ushort TimeZoneModbusRegister => _timeZoneModbusRegister;
        public ushort TriggerModbusRegister => _triggerModbusRegister;

        /// <summary>
        /// When not passed, the sizes default to 4 for time write and time read and to 2 for the
        /// time zone.
        /// </summary>
        public TimeContainer(ushort timeReadModbusRegister, ushort timeWriteModbusRegister,
            ushort timeZoneModbusRegister,
            ushort triggerModbusRegister, int timeWriteValueSize = 4,
            int timeReadValueSize = 4, int timeZoneValueSize = 2)
        {
            _timeWriteValueSize = timeWriteValueSize;
            _timeReadValueSize = timeReadValueSize;
            _timeZoneValueSize = timeZoneValueSize;

            _timeReadModbusRegister = timeReadModbusRegister;
            _timeWriteModbusRegister = timeWriteModbusRegister;
            _timeZoneModbusRegister = timeZoneModbusRegister;
            _triggerModbusRegister = triggerModbusRegister;
        }

        /// <summary>
        /// A new field left out of this array would take no part in equality comparisons.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            return new object[]
            {
                _timeReadModbusRegister, _timeWriteModbusRegister, _timeZoneModbusRegister,
                _triggerModbusRegister, _timeReadValueSize, _timeWriteValueSize, _timeZoneValueSize
            };
        }
    }
}
