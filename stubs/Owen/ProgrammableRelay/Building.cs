// Stand-in for the maker's framework: what blocks give to the program builder (Owen.General, Owen.ProgrammableRelay).
namespace Owen.General
{
    /// <summary>A program being built, as blocks see it.</summary>
    public interface IProgram
    {
    }
}

namespace Owen.ProgrammableRelay
{
    using Owen.General;

    /// <summary>A block that gives values to the program builder.</summary>
    public interface IBuilderContract
    {
        /// <summary>Value of the named property the builder needs.</summary>
        object GetValueToBuilder(string nameProperty, IProgram program);

        /// <summary>Operation code of the block.</summary>
        int IdFB { get; }
    }

    /// <summary>A service variable a device describes.</summary>
    [Serializable]
    public class VariableDescription
    {
        public VariableDescription()
        {
        }

        /// <summary>The description a snapshot saved.</summary>
        public VariableDescription(VariableDescriptionSnapshot snapshot)
        {
            Name = snapshot.Name;
            DisplayName = snapshot.DisplayName;
            Type = snapshot.Type;
            IsReadOnly = snapshot.IsReadOnly;
            VariableGetter = VariableGetterDescription.Parse(snapshot.VariableGetter);
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public VariableType Type { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>What reads the variable's value while the program is simulated.</summary>
        public VariableGetterDescription VariableGetter { get; set; }

        public VariableDescriptionSnapshot CreateSnapshot() => new(Name, DisplayName, Type, IsReadOnly, VariableGetter?.ToString());

        public override bool Equals(object obj) => obj is VariableDescription other && Name == other.Name && Type == other.Type;

        public override int GetHashCode() => (Name ?? string.Empty).GetHashCode() ^ (int)Type;

        public override string ToString() => DisplayName ?? Name;
    }

    /// <summary>Saved state of a <see cref="VariableDescription"/>.</summary>
    [Serializable]
    public class VariableDescriptionSnapshot
    {
        public VariableDescriptionSnapshot(string name, string displayName, VariableType type, bool isReadOnly, string variableGetter)
        {
            Name = name;
            DisplayName = displayName;
            Type = type;
            IsReadOnly = isReadOnly;
            VariableGetter = variableGetter;
        }

        public string Name { get; }

        public string DisplayName { get; }

        public VariableType Type { get; }

        public bool IsReadOnly { get; }

        /// <summary>The getter as text: see <see cref="VariableGetterDescription.ToString"/>.</summary>
        public string VariableGetter { get; }
    }

    /// <summary>What gives a service variable its value: the full name of a getter type and the text of its arguments.</summary>
    [Serializable]
    public class VariableGetterDescription
    {
        private const char Separator = ';';

        public string Type { get; set; }

        public string Arguments { get; set; }

        /// <summary>The getter read back from its text; null for empty text.</summary>
        public static VariableGetterDescription Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            var index = text.IndexOf(Separator);
            return index < 0
                ? new VariableGetterDescription { Type = text }
                : new VariableGetterDescription { Type = text.Substring(0, index), Arguments = text.Substring(index + 1) };
        }

        /// <summary>The type name, then the arguments after a semicolon.</summary>
        public override string ToString() => Arguments == null ? Type : Type + Separator + Arguments;
    }
}

namespace Owen.ProgrammableRelay
{
    using System.IO;

    /// <summary>
    /// Cuts a program into the frames the device's loader takes: each frame is its number (two bytes, low first),
    /// eight bytes of the program and the low byte of their sum. The stream holds each frame behind its length (four
    /// bytes, low first), as the programming presenter reads it.
    /// </summary>
    public class Frames
    {
        private const int FrameSize = 8;

        public void MakeFrames(DeviceDescription deviceDescription, byte[] program, int count, BinaryWriter writer)
        {
            if (count % FrameSize != 0) throw new ArgumentException(nameof(count));
            for (var offset = 0; offset < count; offset += FrameSize)
            {
                writer.Write((uint)(sizeof(ushort) + FrameSize + 1));
                writer.Write((ushort)(offset / FrameSize));
                writer.Write(program, offset, FrameSize);
                writer.Write((byte)program.Skip(offset).Take(FrameSize).Sum(item => item));
            }

            writer.Flush();
        }
    }
}
