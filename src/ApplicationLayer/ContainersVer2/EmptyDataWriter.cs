/*
 * A no-op IDataWriter shared through the single Instance property, so seeks and writes are
 * silently discarded.
 */
using Owen.General.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public sealed class EmptyDataWriter : IDataWriter
{
    private EmptyDataWriter()
    {
    }

    public static IDataWriter Instance { get; } = new EmptyDataWriter();

    public void SeekPositionFromBegin(int position)
    {
    }

    public void Write(byte[] data)
    {
    }
}
