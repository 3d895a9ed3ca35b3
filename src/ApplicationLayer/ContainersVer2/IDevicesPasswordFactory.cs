/*
 * Creates a password form, given the text of a match error message.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IDevicesPasswordFactory {
        public IPasswordForm CreatePasswordMatchForm(string matchErrorMessage);
    }
}
