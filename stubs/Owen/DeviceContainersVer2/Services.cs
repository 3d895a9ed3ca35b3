// Stand-in for the maker's framework: searches in the descriptions of containers (Owen.DeviceContainersVer2, .Services).
using System.Globalization;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.Services;
using Owen.DeviceContainersVer2.ValueObjects;

namespace Owen.DeviceContainersVer2
{
    /// <summary>Finds the descriptor of a parameter in a container's DESCRIPTORS sections.</summary>
    public interface IFindParameterDescriptorService
    {
        DescriptorSection FindByParameterId(string parameterId, IEnumerable<DescriptionItem> descriptorsSections, IGetCurrentLanguage currentLanguage = null);

        DescriptorSection FindByParameterId(uint? parameterId, IEnumerable<DescriptionItem> descriptorsSections, IGetCurrentLanguage currentLanguage = null);

        DescriptorSection FindByOpeningAttribute(string openingAttribute, IEnumerable<DescriptionItem> descriptorNodes);
    }

    /// <summary>Finds a PROPERTY item by its name.</summary>
    public interface IFindPropertySectionService
    {
        PropertySection FindByOpeningAttribute(string openingAttribute, IEnumerable<DescriptionItem> items);
    }

    /// <summary>Finds DESCRIPTOR items by the parameter's id (property M0x0d) or by name.</summary>
    public class FindDescriptorSectionService : IFindParameterDescriptorService
    {
        public DescriptorSection FindByParameterId(string parameterId, IEnumerable<DescriptionItem> descriptorsSections, IGetCurrentLanguage currentLanguage = null)
        {
            var id = DescriptorSection.ParseNumber(parameterId);
            var node = descriptorsSections.GetItemWithChildren().GetNodes("DESCRIPTOR")
                .FirstOrDefault(item => DescriptorSection.ParseNumber(item.GetPropertyValue("M0x0d")) == id);
            return node == null ? null : new DescriptorSection(node, currentLanguage);
        }

        public DescriptorSection FindByParameterId(uint? parameterId, IEnumerable<DescriptionItem> descriptorsSections, IGetCurrentLanguage currentLanguage = null) =>
            parameterId == null ? null : FindByParameterId(parameterId.Value.ToString(CultureInfo.InvariantCulture), descriptorsSections, currentLanguage);

        public DescriptorSection FindByOpeningAttribute(string openingAttribute, IEnumerable<DescriptionItem> descriptorNodes)
        {
            var node = descriptorNodes.GetItemWithChildren().GetNodes("DESCRIPTOR")
                .FirstOrDefault(item => string.Equals(item.OpeningAttributes, openingAttribute, StringComparison.Ordinal));
            return node == null ? null : new DescriptorSection(node, null);
        }
    }

    /// <summary>Finds PROPERTY items by name.</summary>
    public class FindPropertySectionService : IFindPropertySectionService
    {
        public PropertySection FindByOpeningAttribute(string openingAttribute, IEnumerable<DescriptionItem> items)
        {
            var node = items.GetNodes("PROPERTY").FirstOrDefault(item => string.Equals(item.OpeningAttributes, openingAttribute, StringComparison.Ordinal));
            return node == null ? null : new PropertySection(node);
        }
    }

    /// <summary>A container's changed values, as a device's settings hold them.</summary>
    public interface IContainerModel
    {
        string ContainerName { get; }

        IEnumerable<DescriptionNodeValue> GetValues();

        IContainerModel ConcatenateNodeValues(DescriptionNodeValue descriptionNodeValue);
    }
}

namespace Owen.DeviceContainersVer2.Services
{
    /// <summary>Gives the code of the language names are shown in.</summary>
    public interface IGetCurrentLanguage
    {
        string GetCurrentLanguageValue();
    }

    /// <summary>The language of the program's user interface.</summary>
    public sealed class CurrentLanguageService : IGetCurrentLanguage
    {
        public static readonly CurrentLanguageService Instance = new();

        private CurrentLanguageService()
        {
        }

        public string GetCurrentLanguageValue() => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant();
    }
}
