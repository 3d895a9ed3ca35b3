namespace ProgramRelayFbd.Messages
{
    /// <summary>
    /// A file written to the device beside the program, at its Modbus address.
    /// </summary>
    public sealed class AdditionalResourceFile
    {
        public int ModbusAddress { get; }

        public byte[] Data { get; }

        public AdditionalResourceFile(int modbusAddress, byte[] data)
        {
            ModbusAddress = modbusAddress;
            Data = data;
        }
    }
}
