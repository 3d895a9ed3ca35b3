/*
 * Describes a named, typed parameter with an optional index, description, value, error and default
 * value, plus a 16-bit hash derived from the name. The hash is recomputed whenever the name really
 * changes, and a real change of Value raises ValueChanged. Clone copies the fields into a new
 * instance of the runtime type.
 */
using System;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD
{
    [Serializable]
    public class Parameter : ICloneable, IParameter
    {
        public Parameter()
        {
        }

        public Parameter(string name, Type type) : this(name, type, -1, null, false)
        {
        }

        public Parameter(string name, Type type, string description) : this(name, type, -1, description, false)
        {
        }

        public Parameter(string name, Type type, int index) : this(name, type, index, null, false)
        {
        }

        /// <summary>
        /// A negative index means no index, and HasIndex is derived from it; the shorter
        /// constructors pass -1, so they give HasIndex false.
        /// </summary>
        public Parameter(string name, Type type, int index, string description, bool readOnly = false)
        {
            this.name = name;
            hashCode = Hash();
            this.type = type;
            hasIndex = index >= 0;
            this.index = index;
            this.description = description;
            _readOnly = readOnly;
        }

        /// <summary>
        /// Feeds the top nbit bits of value, most significant first, into a 16-bit register. Each
        /// step shifts the register left and XORs in 0x8F57 when the incoming bit differs from the
        /// register's top bit.
        /// </summary>
        public static ushort Hash(byte value, byte nbit, ushort CRC)
        {
            for (var i = 0; i < nbit; i++)
            {
                if ((((value ^ (CRC >> 8)) & 0x80) == 0x80))
                {
                    CRC <<= 1;
                    CRC ^= 0x8F57;
                }
                else
                {
                    CRC <<= 1;
                }

                value <<= 1;
            }

            return CRC;
        }

        /// <summary>
        /// Turns up to five upper-cased characters into byte codes. Letters become twice their
        /// offset from 'A' plus 20 and digits twice their value. Space, underscore and hyphen get
        /// fixed codes, other characters are skipped, and a dot adds one to the previous code. Only
        /// the first four codes are hashed, each shifted left once and fed as 7 bits. For example,
        /// "A1" gives codes 20 and 2, and the other slots stay 0x4E.
        /// </summary>
        private ushort Hash()
        {
            var superhash = new byte[5] { 0x4E, 0x4E, 0x4E, 0x4E, 0x00 };
            var sh = name.ToUpper().ToCharArray();
            for (byte i = 0, ind = 0; i < sh.Length && ind <= 4; i++)
                if (sh[i] == '.' && i > 0)
                    superhash[ind - 1]++;
                else if (sh[i] == ' ')
                    superhash[ind++] = 0x4E;
                else if (sh[i] == '_')
                    superhash[ind++] = 0x4A;
                else if (sh[i] == '-')
                    superhash[ind++] = 0x48;
                else if (char.IsLetter(sh[i]))
                    superhash[ind++] = (byte)(2 * (sh[i] - 'A' + 10));
                else if (char.IsDigit(sh[i]))
                    superhash[ind++] = (byte)(2 * (sh[i] - '0'));
            return Hash((byte)(superhash[3] << 1), 7, Hash((byte)(superhash[2] << 1), 7,
                Hash((byte)(superhash[1] << 1), 7, Hash((byte)(superhash[0] << 1), 7, 0))));
        }

        /// <summary>
        /// Equal when the types match and Value matches exactly, case included.
        /// </summary>
        public bool EqualsValue(Parameter other)
        {
            if (other.TypeParameter != TypeParameter)
                return false;
            return string.Equals(Value, other.Value, StringComparison.Ordinal);
        }

        public event EventHandler ValueChanged;

        public bool WriteOnly
        {
            get { return _writeOnly; }
            set { _writeOnly = value; }
        }


        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        private void FireValueChanged()
        {
            ValueChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public string Description => description;


        public int Index => index;


        public string Name
        {
            get { return name; }
            set
            {
                // A change in case alone is ignored; the hash would be the same anyway, since Hash
                // upper-cases the name.
                if (string.Equals(name, value, StringComparison.OrdinalIgnoreCase))
                    return;
                name = value;
                hashCode = Hash();
            }
        }

        public Type TypeParameter => type;

        public bool ReadOnly => _readOnly;


        public ushort HashCode => hashCode;

        public string Value
        {
            get { return valueData; }
            set
            {
                // ValueChanged fires only on a real change, compared case-sensitively.
                if (string.Equals(valueData, value, StringComparison.Ordinal))
                    return;
                valueData = value;
                FireValueChanged();
            }
        }

        public string Error
        {
            get { return error; }
            set { error = value; }
        }

        public bool HasIndex
        {
            get { return hasIndex; }
            set { hasIndex = value; }
        }

        /// <summary>
        /// Setting an index always marks the parameter as indexed, even when the index is negative.
        /// </summary>
        internal void SetIndex(int index)
        {
            if (!hasIndex)
                hasIndex = true;
            this.index = index;
        }

        public virtual object Clone()
        {
            // Needs a public parameterless constructor on the runtime type; ValueChanged
            // subscribers are not carried over to the copy.
            var p = (Parameter)Activator.CreateInstance(GetType());
            p.name = name;
            p.hashCode = hashCode;
            p.type = type;
            p.description = description;
            p.hasIndex = hasIndex;
            p.index = index;
            p.valueData = valueData;
            p.error = error;
            p.defaultValue = defaultValue;
            return p;
        }

        public override string ToString()
        {
            return name;
        }

        private string name = "";

        private bool hasIndex;
        private Type type;
        private ushort hashCode;
        private int index;
        private string description;
        private string valueData = "";
        private string error = "";
        private string defaultValue;
        private readonly bool _readOnly;
        private bool _writeOnly;
    }
}
