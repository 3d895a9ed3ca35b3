// Stand-in for the maker's framework: attributes that show or hide members by what the device can do (Owen.ProgrammableRelay.Attributes, Owen.ProgrammableRelay).
namespace Owen.ProgrammableRelay.Attributes
{
    /// <summary>Versions of the containers a device family has; <see cref="None"/> for families without containers.</summary>
    public static class PRVersion
    {
        public const int None = 0;
    }

    /// <summary>
    /// Shows a member only for the devices it names: by DEV or by the version of the containers; <see cref="IsNegative"/>
    /// hides it for those devices instead.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DeviceBrowsableAttribute : Attribute
    {
        private int? _containersVersion;

        public string DevValue { get; set; }

        public int ContainersVersion
        {
            get => _containersVersion ?? PRVersion.None;
            set => _containersVersion = value;
        }

        public bool IsNegative { get; set; }

        public bool IsBrowsable(DeviceDescription description)
        {
            if (description == null) return true;
            var matches = (DevValue == null || string.Equals(description.Dev, DevValue, StringComparison.OrdinalIgnoreCase))
                && (_containersVersion == null || (description.DeviceFamily?.VersionContainers ?? PRVersion.None) == _containersVersion);
            return IsNegative ? !matches : matches;
        }
    }
}

namespace Owen.ProgrammableRelay
{
    /// <summary>Marks the properties shown only for devices with retained memory.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class BrowsableOfRetainAttribute : Attribute
    {
        public bool IsBrowsable(DeviceDescription description) => DeviceDescription.ExistTypeStorage(description, StorageType.Retain);
    }

    /// <summary>Marks the types of values that only devices able to compute with floats take.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class BrowsableFloatAttribute : Attribute
    {
    }

    /// <summary>Marks the types of values that only devices with strings take.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class BrowsableStringAttribute : Attribute
    {
    }
}
