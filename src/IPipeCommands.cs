/*
 * Factory for pipe commands: exit, connecting with serial port settings, and storing or opening a
 * project by file name.
 */
using ProgramRelayFBD.Factories;
using static ProgramRelayFBD.SettingSerialPort;

namespace ProgramRelayFBD
{
    interface IPipeCommands
    {
        IPipeCommand GetExitCommand();
        IPipeCommand GetConnectToDeviceCommand(SettingPort settings);
        IPipeCommand GetStoreProjectCommand(string fileName);
        IPipeCommand GetOpenProjectCommand(string fileName);
    }
}
