/*
 * Immutable value object that pairs an interface name with an input number. Only inputs 8 to 15
 * inclusive are accepted. Two instances are equal when both name and input number match.
 */
using System;
using System.Collections.Generic;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    internal sealed class DeviceInterface : ValueObject<DeviceInterface>
    {
        public string Name { get; }

        public int InputNumber { get; }

        public DeviceInterface(string name, int inputNumber)
        {
            // Only the input number is checked; the name is stored as given, including null.
            if (inputNumber < 8 || inputNumber > 15)
            {
                throw new ArgumentOutOfRangeException(nameof(inputNumber));
            }

            Name = name;
            InputNumber = inputNumber;
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return Name;
            yield return InputNumber;
        }
    }
}
