namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// The line on which the master reaches a slave device.
    /// </summary>
    public enum InterfaceType
    {
        RS485,
        Ethernet
    }
}
