using System.Reflection;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using Xunit;

namespace ProgramRelayFBD.Tests.Devices
{
    /// <summary>
    /// The device stops answering during online debugging: the main window's presenter waits for it with the dialog that
    /// asks it once a second, until it answers again (and debugging is started again) or the user cancels.
    /// </summary>
    public class DeviceNotAnsweredTests
    {
        [Fact]
        public async Task TheDialogWaitsWhileTheDeviceIsSilent_AndEndsOnceItAnswersAgain()
        {
            using var line = RelayLine.Create();
            using var device = new Device { PortName = line.ProgramEnd };
            // The window still shows the device connected before debugging: polling is stopped while debugging runs.
            var view = WindowStandIn.Create<IFormView>(new Dictionary<string, object>
            {
                ["Device"] = device,
                ["ConnectedDescription"] = new DeviceDescription()
            });
            var presenter = WindowStandIn.MainPresenter(view);
            var discovery = (Func<CancellationToken, Task<bool>>)Delegate.CreateDelegate(typeof(Func<CancellationToken, Task<bool>>),
                presenter, typeof(ProgramRelayFBD.InfrastructureLayer.Adapters.FormPresenter).GetMethod("DiscoveryDevice", BindingFlags.Instance | BindingFlags.NonPublic)!);
            using var cancellation = new CancellationTokenSource();
            var waiting = new DeviceNotAnsweredPresenter(discovery, cancellation).WaitForDevice();

            Assert.NotSame(waiting, await Task.WhenAny(waiting, Task.Delay(4000)));
            line.StartRelay("relay8.tag");
            Assert.Same(waiting, await Task.WhenAny(waiting, Task.Delay(15000)));
            await waiting;
            Assert.Equal("relay8", device.Dev.Value);
        }
    }
}
