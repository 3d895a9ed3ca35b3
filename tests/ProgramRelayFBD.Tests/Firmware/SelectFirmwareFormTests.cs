using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Proxies;
using ProgramRelayFBD.Views;
using Xunit;

namespace ProgramRelayFBD.Tests.Firmware
{
    /// <summary>
    /// Device > Write firmware with no device answering: the form with its device and module pages, joined as the
    /// main window's presenter joins them. Its Module tab shows the module's page, whose choice OK takes.
    /// </summary>
    public class SelectFirmwareFormTests
    {
        [Fact]
        public void TheModuleTab_ShowsTheModulesPage_AndOkTakesItsModule()
        {
            using var device = new Device();
            var relay12 = ShippedDevices.Load("relay12.tag");
            var presenter = new SelectFirmwarePresenter(new LoadDeviceVersionMapService().Load().ToList(), new[] { relay12 },
                ModuleDescriptionAgent.Instance.GetModuleDescriptions());
            using var devicePage = new SelectDeviceFirmware(new SelectDeviceFirmwareViewModel(presenter), device);
            using var modulePage = new SelectModuleFirmware(new SelectModuleFirmwareViewModel(presenter, device, relay12));
            using var form = new SelectFirmwareForm(presenter, new Control[] { devicePage, modulePage });
            form.Show();

            form.Controls.OfType<NTabStrip>().Single().SelectedIndex = 1;
            modulePage.Controls.OfType<ComboBox>().Single().SelectedIndex = 0;
            form.Controls.OfType<Panel>().SelectMany(panel => panel.Controls.OfType<NButton>()).Single().PerformClick();

            Assert.Same(modulePage, form.ContentControl);
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Same(presenter.Modules[0], presenter.SelectedDeviceDescription);
        }
    }
}
