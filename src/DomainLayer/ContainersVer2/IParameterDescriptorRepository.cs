/*
 * Collects parameter descriptors, added plainly or with a unique property, and lists either all of
 * them or only those with non-unique properties.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface IParameterDescriptorRepository
{
    void AddParameterDescriptor(ParameterDescriptor parameterDescriptor);
    void AddParameterDescriptorWithUniqueProperty(ParameterDescriptor parameterDescriptor);
    IEnumerable<ParameterDescriptor> LoadAll();
    IEnumerable<ParameterDescriptor> LoadWithNonUniqueProperties();
}
