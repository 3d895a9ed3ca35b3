using System;
using System.Threading;
using System.Threading.Tasks;

#nullable enable
namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

/// <summary>
/// Polls for the device once a second until discovery reports true or the shared token is
/// cancelled; a discovery that fails (a garbled answer, a port not there yet) counts as no answer.
/// </summary>
public sealed class DeviceNotAnsweredPresenter
{
    private readonly Func<CancellationToken, Task<bool>> _discoveryDevice;
    private readonly CancellationTokenSource _cancellationTokenSource;
    
    public DeviceNotAnsweredPresenter(Func<CancellationToken, Task<bool>> discoveryDevice, CancellationTokenSource cancellationTokenSource)
    {
        _discoveryDevice = discoveryDevice;
        _cancellationTokenSource = cancellationTokenSource;
    }

    public async Task WaitForDevice()
    {
        var token = _cancellationTokenSource.Token;
        while (true)
        {
            // Cancellation is checked before every attempt, so after Cancel no further discovery
            // call starts and the method throws instead of returning.
            token.ThrowIfCancellationRequested();
            try
            {
                if (await _discoveryDevice(token).WithAggregatedExceptions())
                    return;
            }
            catch (AggregateException) when (!token.IsCancellationRequested)
            {
            }
            
            await Task.Delay(1000, token).WithAggregatedExceptions();
        }
    }

    public void Cancel()
    {
        _cancellationTokenSource.Cancel();
    }
}
