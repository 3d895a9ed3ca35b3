// Stand-in for the maker's interface library's string and image resources (Owen.ExternalInterfaces.Properties).
using System.Drawing;

namespace Owen.ExternalInterfaces.Properties
{
    /// <summary>Texts and images of the interface library; each text reads as its name says, placeholders as its callers fill them.</summary>
    public static class Resources
    {
        private static readonly Lazy<Bitmap> Blank = new Lazy<Bitmap>(() => new Bitmap(16, 16));

        /// <summary>{0}: the name of the service.</summary>
        public static string ServiceNotFound => "The service {0} was not found.";

        /// <summary>{0}: the least value, {1}: the greatest.</summary>
        public static string RangeError => "The value must be between {0} and {1}.";

        /// <summary>Followed by the name of the parameter that could not be read.</summary>
        public static string ReadFromParameterError => "Could not read the parameter";

        /// <summary>{0}: the object, {1}: the interface it lacks.</summary>
        public static string InterfaceNotImplement => "{0} does not implement the interface {1}";

        /// <summary>{0}: the hardware name of the module.</summary>
        public static string ModuleDescriptionNotFound => "The description of the module {0} was not found.";

        /// <summary>{0}: the characters that are not allowed.</summary>
        public static string WrongSymbols => "The value contains characters that are not allowed: {0}";

        public static string MinusMustBeAtFirst => "The minus sign may only stand first.";

        public static string DiscoverSomeSeparators => "The value has more than one decimal separator.";

        public static string VariableAddressError => "The variable address is wrong.";

        public static string AddressRangeExhaused => "The range of addresses is exhausted.";

        /// <summary>{0}: the variable that already uses the register.</summary>
        public static string RegisterAlreadyUsed => "The register is already used by {0}.";

        /// <summary>{0}: the name of the device.</summary>
        public static string InvalidParams => "The device {0} has wrong parameters.";

        public static string ReadWriteFuncError => "The read or write function does not fit the register.";

        public static string ReadFunc => "Read function";

        public static string WriteFunc => "Write function";

        public static string EmptyVariable => "<no variable>";

        public static string VariableDefaultName => "Variable";

        public static string Device => "Device";

        public static string MainView => "Main";

        public static string Remove => "Remove";

        public static string ReplaceInterface => "Replace interface";

        public static string DocumentReferenceNotFound => "The document reference was not found.";

        public static string RemoveSelectedReferences => "Remove the selected references.";

        public static string ShouldRemoveAllReferences => "Remove all references to the variable first.";

        /// <summary>The clipboard format of copied diagram parts.</summary>
        public static string DrawingDataObject => "DrawingDataObject";

        /// <summary>A value range; {0}: the least value, {1}: the greatest.</summary>
        public static string String3 => "from {0} to {1}";

        /// <summary>Adding a device to a list that cannot change.</summary>
        public static string String4 => "No device can be added to this list.";

        /// <summary>Title of the property grid; {0}: the name of the selected object.</summary>
        public static string String5 => "Properties: {0}";

        /// <summary>Tool tip of the save command.</summary>
        public static string String6 => "Save";

        /// <summary>{0}: the number of broken references that were removed.</summary>
        public static string String7 => "{0} broken references to variables were removed.";

        public static Icon warning_2099 => SystemIcons.Warning;

        public static Bitmap Delete_16 => Blank.Value;

        public static Bitmap AddVar_16 => Blank.Value;

        public static Bitmap Clone_16 => Blank.Value;

        public static Bitmap replace => Blank.Value;

        public static Bitmap remove_device => Blank.Value;
    }
}
