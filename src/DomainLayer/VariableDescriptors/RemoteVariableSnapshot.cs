/*
 * Immutable record pairing a network variable snapshot with the name of the device group it
 * belongs to; both values are stored unchecked.
 */
namespace ProgramRelayFBD.DomainLayer.VariableDescriptors;

public sealed class RemoteVariableSnapshot
{
    public NetworkVariableSnapshot NetworkVariableSnapshot { get; }

    public string DeviceGroupName { get; }

    public RemoteVariableSnapshot(NetworkVariableSnapshot networkVariableSnapshot, string deviceGroupName)
    {
        NetworkVariableSnapshot = networkVariableSnapshot;
        DeviceGroupName = deviceGroupName;
    }
}
