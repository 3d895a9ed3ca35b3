/*
 * Pairs a link string with the command to run for it, so a settings view can show the link and
 * invoke the command.
 */
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.DeviceSettings.BoundaryObjects
{
    public class HyperLinkCommand
    {
        public string Link { get; }
        public ICommand Command { get; }

        public HyperLinkCommand(string link, ICommand command)
        {
            Link = link;
            Command = command;
        }
    }
}
