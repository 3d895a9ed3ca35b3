using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>What an update of the user program is asked for: the program and where its device is described.</summary>
    internal sealed class RequestWriteProjectToDevice
    {
        public IDeviceDescriptor DescriptorProxy { get; set; }

        public ProgramFileMemoryAdapter Project { get; set; }
    }
}
