// Stand-in for the maker's framework: the texts of the programmable relay's model (Owen.ProgrammableRelay.Properties).
namespace Owen.ProgrammableRelay.Properties
{
    /// <summary>Texts the model shows: names of value types and Modbus functions, and messages with their placeholders.</summary>
    public static class Resources
    {
        public static string String3 => "Bool";

        public static string String4 => "Int";

        public static string String5 => "Float";

        public static string String7 => "Input filter";

        public static string No => "No";

        public static string ReadFunc_OxO1 => "0x01 Read coils";

        public static string ReadFunc_OxO2 => "0x02 Read discrete inputs";

        public static string ReadFunc_OxO3 => "0x03 Read holding registers";

        public static string ReadFunc_OxO4 => "0x04 Read input registers";

        public static string Write_Func_OxO5 => "0x05 Write single coil";

        public static string Write_Func_OxO6 => "0x06 Write single register";

        public static string Write_Func_OxOF => "0x0F Write multiple coils";

        public static string Write_Func_Ox1O => "0x10 Write multiple registers";

        /// <summary>{0}: the block's type.</summary>
        public static string FbNotSupported => "The block {0} is not supported.";

        /// <summary>{0}: the container's name.</summary>
        public static string ContainerByNameNotFound => "The container {0} was not found.";
    }
}
