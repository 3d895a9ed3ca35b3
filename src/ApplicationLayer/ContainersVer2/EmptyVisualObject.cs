using Owen.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Null-object visual root: a project without screens builds nothing into the device's memory.
/// </summary>
public sealed class EmptyVisualObject : IVisualObject
{
    private EmptyVisualObject()
    {
    }

    public static IVisualObject Instance { get; } = new EmptyVisualObject();

    public void BuildToMemory(IDataWriter writer, int offset)
    {
    }
}
