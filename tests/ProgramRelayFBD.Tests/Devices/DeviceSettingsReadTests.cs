using System.Windows.Forms;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Views;
using Xunit;

namespace ProgramRelayFBD.Tests.Devices
{
    /// <summary>
    /// Device > settings > Read on the page of the discrete inputs' filter time: the page shows what the relay answered,
    /// and a parameter the relay does not hold is reported as a failed read, with the page left as it was.
    /// </summary>
    public class DeviceSettingsReadTests
    {
        [Fact]
        public void Read_ShowsTheRelaysValue_AndReportsAParameterTheRelayDoesNotHold()
        {
            using var posts = new PostsToThisThread();
            using var line = RelayLine.WithRelay("relay8.tag");
            using var device = new Device { PortName = line.ProgramEnd };
            var view = WindowStandIn.Create<IFormView>(new Dictionary<string, object> { ["Device"] = device });
            using var settings = new DeviceSettingsPresenter(WindowStandIn.MainPresenter(view), Array.Empty<Owen.ProgrammableRelay.DeviceDescription>(),
                _ => WindowStandIn.Create<IDeviceSettingComponentsProvider>(new Dictionary<string, object>()));
            var model = new InputFilterModel { ValueTime = "50" };
            using var page = new InputFilterView(new InputFilterPresenter(model));
            var box = page.Controls.OfType<TextBox>().Single();

            // The relay holds no filter time yet: it answers error 40.
            var failed = Read(settings, page);
            Assert.NotNull(failed.Exception);
            Assert.Equal("50", box.Text);

            Assert.True(device.OpenAndWrite(new Parameter("d.Cnt", typeof(byte)) { Value = "35" }));
            Assert.Null(Read(settings, page).Exception);
            Assert.Equal("35", box.Text);
            Assert.Equal("35", model.ValueTime);
        }

        private static Task Read(DeviceSettingsPresenter settings, INodeContainer page)
        {
            var read = settings.ReadParametersAsync(page.GetTreeNode());
            while (!read.IsCompleted)
                Application.DoEvents();
            return read;
        }
    }
}
