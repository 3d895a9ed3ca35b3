using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Oбъект, описывающий путь расположения вложенного контрола на документе (как от родительского макроса к искомому контролу).
    /// </summary>
    [Serializable]
    public sealed class NestedElementPath : ISerializable
    {
        /// <summary>
        /// Объект, описывающий путь расположения вложенного контрола на документе (как от родительского макроса к искомому контролу).
        /// </summary>
        private readonly List<Guid> _value;

        /// <summary>
        /// Static fields are never serialized anyway; the shared instance comes back through
        /// EmptyNestedElementPathHelper.
        /// </summary>
        [NonSerialized]
        private static readonly NestedElementPath _empty;

        public static NestedElementPath Empty
        {
            get { return _empty; }
        }

        /// <summary>
        /// The shared Empty path is built once with no ids.
        /// </summary>
        static NestedElementPath()
        {
            _empty = new NestedElementPath(Enumerable.Empty<Guid>());
        }

        public NestedElementPath(IEnumerable<Guid> value)
        {
            _value = value.ToList();
        }

        /// <summary>
        /// Получает значение объекта, описывающего путь расположения вложенного контрола на документе (как от родительского макроса к искомому контролу)..
        /// </summary>
        /// <return>Объект, описывающий путь расположения вложенного контрола на документе (как от родительского макроса к искомому контролу).</return>
        public IEnumerable<Guid> GetValue()
        {
            return _value;
        }

        public override bool Equals(object obj)
        {
            NestedElementPath other = obj as NestedElementPath;

            if (other == null)
                return false;

            // Two paths are equal only when they hold the same ids in the same order.
            return _value.SequenceEqual(other._value);
        }

        public override int GetHashCode()
        {
            if (_value == null)
                return 0;

            unchecked
            {
                // Order-sensitive hash that matches Equals: for ids a and b it is (17*31 + a)*31 +
                // b, wrapping on overflow.
                int hash = 17;
                foreach (var id in _value)
                    hash = hash * 31 + id.GetHashCode();
                return hash;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private NestedElementPath(SerializationInfo info, StreamingContext context)
        {
            _value = (List<Guid>)info.GetValue("Value", typeof(List<Guid>));
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The shared empty path is written as a helper type, so deserializing returns the same
            // Empty instance.
            if (this == _empty)
            {
                info.SetType(typeof(EmptyNestedElementPathHelper));
            }
            else
            {
                // The key "Value" must match the one read by the serialization constructor.
                info.AddValue("Value", _value);
            }
        }

        public bool IsValueEmpty()
        {
            return _value.Count == 0;
        }

        public int GetPathLength()
        {
            return _value != null ? _value.Count : 0;
        }

        /// <summary>
        /// False when either path is empty or their lengths differ; otherwise only the first ids
        /// are compared.
        /// </summary>
        public bool HasSameParentGuid(NestedElementPath path)
        {
            if (_value == null || path._value == null || _value.Count == 0 || _value.Count != path._value.Count)
                return false;

            return _value.First().Equals(path._value.First());
        }

        /// <summary>
        /// Turns a deserialized empty path back into the shared Empty instance.
        /// </summary>
        [Serializable]
        private sealed class EmptyNestedElementPathHelper : IObjectReference
        {
            public object GetRealObject(StreamingContext context)
            {
                return _empty;
            }
        }
    }
}
