/*
 * Generates unique numeric strings for the property nodes of one container: the container id fills
 * the bits above 16, and a counter from 1 to 65535 fills the low 16 bits.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class UniquePropertyNodeFullValueManager
    {
        private int _currentNumber;
        private readonly int _initialValue;

        private UniquePropertyNodeFullValueManager(int containerId)
        {
            _currentNumber = 1;
            _initialValue = containerId << 16;
        }

        public static UniquePropertyNodeFullValueManager FromContainerId(int containerId)
        {
            return new UniquePropertyNodeFullValueManager(containerId);
        }

        public string Generate()
        {
            if (_currentNumber > 0xFFFF)
                throw new InvalidOperationException();

            // For example, container id 3 gives "196609", then "196610"; after 65535 values,
            // Generate throws.
            return (_initialValue + _currentNumber++).ToString();
        }
    }
}
