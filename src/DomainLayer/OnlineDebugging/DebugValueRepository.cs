/*
 * Stores the latest DebugValue for each pin shape, keyed by the pin shape's own equality.
 */
using Owen.Compiling.OnlineDebugging;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class DebugValueRepository
    {
        private readonly Dictionary<IOnlineDebugPinShape, DebugValue> _elementDebugValues;

        public DebugValueRepository()
        {
            _elementDebugValues = new Dictionary<IOnlineDebugPinShape, DebugValue>();
        }

        /// <summary>
        /// Overwrites any value already stored for the same pin shape.
        /// </summary>
        public void Add(IOnlineDebugPinShape pinShape, DebugValue value)
        {
            _elementDebugValues[pinShape] = value;
        }

        /// <summary>
        /// Returns null when the pin shape has no stored value.
        /// </summary>
        public DebugValue GetByPinShape(IOnlineDebugPinShape pinShape)
        {
            return _elementDebugValues.TryGetValue(pinShape, out var debugValue)
                ? debugValue
                : null;
        }

        /// <summary>
        /// Removing a pin shape that has no value does nothing.
        /// </summary>
        public void RemoveValue(IOnlineDebugPinShape pinShape)
        {
            _elementDebugValues.Remove(pinShape);
        }
    }
}
