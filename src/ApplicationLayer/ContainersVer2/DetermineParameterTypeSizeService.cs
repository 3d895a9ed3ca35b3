using Owen.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Gives the size in bytes of a container parameter's value, from the PROPERTY item its descriptor's node names: bits of an
/// ENUM rounded up to bytes, the declared size of other types.
/// </summary>
public sealed class DetermineParameterTypeSizeService
{
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;
    private readonly FindParameterPropertyService _findParameterPropertyService;

    public DetermineParameterTypeSizeService(IFindParameterDescriptorService findParameterDescriptorService,
        FindParameterPropertyService findParameterPropertyService)
    {
        _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
        _findParameterPropertyService = findParameterPropertyService ?? throw new ArgumentNullException(nameof(findParameterPropertyService));
    }

    /// <summary>
    /// Throws <see cref="InvalidOperationException"/> when the container has no such parameter or no property for it.
    /// </summary>
    public int DetermineByParameterId(int parameterId, ContainerDescriptor containerDescriptor)
    {
        var descriptorSection = _findParameterDescriptorService.FindByParameterId(parameterId.ToString(), containerDescriptor.GetDescriptorsSections())
            ?? throw new InvalidOperationException();
        var propertySection = _findParameterPropertyService.FindByDescriptorSection(descriptorSection, containerDescriptor)
            ?? throw new InvalidOperationException();
        var typeName = propertySection.GetParameterType().ToUpperInvariant();
        var size = propertySection.GetParameterTypeSize().ParseWithHexRecognitionAsInt();

        return typeName == "STRING" ? size : ParameterType.SizeOf(typeName, size);
    }
}
