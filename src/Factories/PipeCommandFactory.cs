/*
 * Parses one text command line into pipe commands. The first token, ending at a space or slash and
 * compared without regard to case, selects the command. GetCommandName records in position where
 * that token ends, and GetCommandArguments reads everything after it. The arguments become a
 * connection setting or a file name, and the matching command is taken from the supplied
 * IPipeCommands container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Factories
{
    internal sealed class PipeCommandFactory
    {
        /// <summary>
        /// This is an iterator, so nothing is parsed and nothing is thrown until the result is
        /// enumerated; each recognised command yields exactly one item.
        /// </summary>
        internal IEnumerable<IPipeCommand> CreatePipeCommands(string commandLine, IPipeCommands pipeCommandsContainer)
        {
            int position = 0;
            string commandName = GetCommandName(commandLine, ref position).ToUpperInvariant();
            switch (commandName)
            {
                case "CONNECTTODEVICE":
                    SettingSerialPort.SettingPort parameters = new SettingSerialPort.SettingPort();
                    // Arguments are split on slash or dash, then each on colon. In
                    // 'ConnectToDevice /port:COM3' the text '/port:COM3' becomes ['port','COM3'].
                    // Keys containing neither 'port' nor 'bps' are ignored.
                    foreach (string[] valueArray in GetCommandArguments(commandLine, new[] { '/', '-' }, ref position).Select(item => item.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)))
                    {
                        if (valueArray[0].IndexOf("port", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            if (valueArray.Length != 2 || string.IsNullOrEmpty(valueArray[1]))
                            {
                                throw new InvalidOperationException(Resources.PortNameNotDefined);
                            }
                           
                            // The space before the next argument is not part of the port name.
                            parameters.Port = valueArray[1].Trim();
                        }
                        else if (valueArray[0].IndexOf("bps", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            if (valueArray.Length != 2 || string.IsNullOrEmpty(valueArray[1]))
                            {
                                throw new InvalidOperationException(Resources.BaudRateNotDefined);
                            }
                            
                            // Enum.Parse is case-sensitive here and throws ArgumentException for
                            // text that is not a BaudRate member.
                            parameters.bPS = (SettingSerialPort.BaudRate)Enum.Parse(typeof(SettingSerialPort.BaudRate), valueArray[1]);
                        }
                    }

                    yield return pipeCommandsContainer.GetConnectToDeviceCommand(parameters);
                    break;
                case "STOREPROJECT":
                    // With no separators, the whole remainder, trimmed of spaces, is one argument,
                    // so a path containing spaces stays intact; an empty remainder fails the check
                    // below.
                    string storeFile = GetCommandArguments(commandLine, new char[0], ref position).SingleOrDefault();
                    if (string.IsNullOrEmpty(storeFile))
                    {
                        throw new InvalidOperationException(Resources.StoreProjectCommandWithWrongArguments);
                    }
                    yield return pipeCommandsContainer.GetStoreProjectCommand(storeFile);
                    break;
                case "OPENPROJECT":
                    string openFile = GetCommandArguments(commandLine, new char[0], ref position).SingleOrDefault();
                    if (string.IsNullOrEmpty(openFile))
                    {
                        throw new InvalidOperationException(Resources.StoreProjectCommandWithWrongArguments);
                    }
                    yield return pipeCommandsContainer.GetOpenProjectCommand(openFile);
                    break;
                case "EXIT":
                    yield return pipeCommandsContainer.GetExitCommand();
                    yield break;
                default:
                    throw new NotSupportedException(string.Format(Resources.CommandNotSupported, commandName));
            }
        }

        private static string GetCommandName(string line, ref int position)
        {
            // position first counts the skipped leading spaces, then the name's length, so it ends
            // on the character after the name. 'OpenProject C:\a b.prj' leaves 11, and 'EXIT'
            // leaves 4, its full length.
            var trimmedLine = line.TrimStart(' ');
            position += line.Length - trimmedLine.Length;
            line = trimmedLine;
            int index = line.IndexOfAny(new char[] { ' ', '/' });
            if (index < 0)
            {
                position += line.Length;
                return line;
            }
            position += index;
            return line.Substring(0, index);
        }

        private static IEnumerable<string> GetCommandArguments(string line, char[] separator, ref int position)
        {
            // Only spaces are trimmed, not tabs.
            string args = line.Substring(position).Trim(' ');
            if (separator.Length == 0)
            {
                return new[] { args };
            }
            return args.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
