/*
 * Builds a PROPERTY node named by the property name. READ, OPERATIVE and KOMPLEX_TYPES get fixed
 * values, WRITE is YES only for inputs, and the given type name and size are stored as text.
 */
using Owen.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Factories;

internal sealed class PropertyNodeFactory
{
    public static DescriptionItem Create(string propertyName, bool isInput, string typeName, int typeSize)
    {
        return new DescriptionItem("PROPERTY") {OpeningAttributes = propertyName}
            .SetPropertyValue("READ", "YES")
            .SetPropertyValue("WRITE", isInput ? "YES" : "NO")
            .SetPropertyValue("OPERATIVE", "YES")
            .SetPropertyValue("KOMPLEX_TYPES", "NO")
            .SetPropertyValue("TYPE", typeName)
            .SetPropertyValue("SIZE", typeSize.ToString());
    }
}
