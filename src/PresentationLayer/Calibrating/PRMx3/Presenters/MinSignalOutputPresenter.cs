/*
 * Holds a device and a channel name that can be assigned only once: after a non-empty name is
 * stored, further assignments throw InvalidOperationException.
 */
namespace ProgramRelayFBD.PresentationLayer.Calibrating.PRMx3.Presenters;

public sealed class MinSignalOutputPresenter
{
    public string ChannelName
    {
        get => _channelName;
        set
        {
            if (!string.IsNullOrEmpty(_channelName))
            {
                throw new System.InvalidOperationException();
            }

            _channelName = value;
        }
    }

    public MinSignalOutputPresenter(Device device)
    {
        _device = device;
    }

    string _channelName;
    readonly Device _device;
}
