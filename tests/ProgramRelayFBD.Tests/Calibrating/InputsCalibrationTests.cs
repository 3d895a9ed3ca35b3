using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.DeviceDiscovery;
using ProgramRelayFBD.Calibrating;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.PresentationLayer;
using ProgramRelayFBD.Tests.Devices;
using Xunit;

namespace ProgramRelayFBD.Tests.Calibrating
{
    /// <summary>
    /// Device > Calibration of the analog inputs of the relay with them (relay12, calibrated by table), walked through its
    /// wizard in the program's default culture with the relay's stand-in as the device: the settings page, the minimum
    /// (4 mA applied) and the maximum (20.8 mA applied, where 20 are expected). The message boxes it shows are answered.
    /// </summary>
    public class InputsCalibrationTests
    {
        [Fact]
        public void CalibratingTheSecondInput_WritesItsCoefficients_AndPutsItsFilterBack()
        {
            var boxes = Calibrate((wizard, line, device) =>
            {
                Invoke(wizard.Pages[0], "OnClickAnaloqueInputs", null, EventArgs.Empty);
                var settings = (PageAnaloqueInput)wizard.Pages[1];
                // The filter opens at its default, which Reset settings puts back.
                var filter = Field<TextBox>(settings, "textTimeFilter");
                Assert.Equal("1", filter.Text);
                filter.Text = "5";
                Invoke(Field<Control>(settings, "resetSettings"), "OnClick", EventArgs.Empty);
                Assert.Equal("1", filter.Text);
                Field<ComboBox>(settings, "comboSelectChannel").SelectedIndex = 2;
                filter.Text = "0,05";
                Field<TextBox>(settings, "textResistor").Text = "100";
                wizard.FireWizardNext();

                line.Apply(2, 4f);
                wizard.FireWizardNext();
                line.Apply(2, 20.8f);
                Field<Button>(wizard, "_finish").PerformClick();

                Assert.Equal(0.952381f, Read(device, "Adc.a"), 5);
                Assert.Equal(0.0019048f, Read(device, "Adc.b"), 5);
                Assert.Equal(0.1f, Read(device, "f.tau"), 5);
            });
            Assert.True(boxes.Count > 0 && boxes.All(box => box.Image == OwenSystemImages.Information), string.Join(" | ", boxes.Select(box => box.Text)));
        }

        /// <summary>
        /// A voltage sensor: its minimum is 0 V, which is not measured, so Next on the settings goes to the maximum (10 V
        /// expected, 10.2 V applied), where Finish measures and writes the coefficients.
        /// </summary>
        [Fact]
        public void CalibratingTheSecondInputAsVoltage_GoesToTheMaximum_AndWritesItsCoefficients()
        {
            var boxes = Calibrate((wizard, line, device) =>
            {
                Invoke(wizard.Pages[0], "OnClickAnaloqueInputs", null, EventArgs.Empty);
                var settings = (PageAnaloqueInput)wizard.Pages[1];
                var type = Field<ComboBox>(settings, "comboTypeSensor");
                type.SelectedIndex = type.Items.Cast<NListBoxItem>().ToList().FindIndex(item => Equals(item.Tag, EnumTypeSensor.Voltage));
                Field<ComboBox>(settings, "comboSelectChannel").SelectedIndex = 2;
                Field<TextBox>(settings, "textTimeFilter").Text = "0,05";
                Field<TextBox>(settings, "textResistor").Text = "100";
                wizard.FireWizardNext();

                line.Apply(2, 10.2f);
                Field<Button>(wizard, "_finish").PerformClick();

                Assert.Equal(0.980392f, Read(device, "Adc.a"), 5);
                Assert.Equal(0f, Read(device, "Adc.b"), 5);
            });
            Assert.True(boxes.Any(box => box.Text.Contains("Calibration finished.")) && boxes.All(box => box.Image == OwenSystemImages.Information),
                string.Join(" | ", boxes.Select(box => box.Text)));
        }

        /// <summary>
        /// Opens the wizard on relay12's stand-in as Device > Calibration does and takes the steps in the program's default
        /// culture, answering the message boxes shown; returns them.
        /// </summary>
        internal static List<(Image? Image, string Text)> Calibrate(Action<WizardForm, RelayLine, Device> steps)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            using var posts = new PostsToThisThread();
            var boxes = new List<(Image? Image, string Text)>();
            var watch = Stopwatch.StartNew();
            using var answer = new System.Windows.Forms.Timer { Interval = 200 };
            answer.Tick += (_, _) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        var controls = Descendants(form).ToList();
                        boxes.Add((controls.OfType<PictureBox>().FirstOrDefault()?.Image, string.Join(" ", controls.Select(item => item.Text))));
                        form.Close();
                    }
                    else if (watch.Elapsed > TimeSpan.FromMinutes(3))
                        form.Close();
                }
            };
            try
            {
                using var line = RelayLine.WithRelay("relay12.tag");
                using var device = new Device { PortName = line.ProgramEnd };
                var description = ShippedDevices.Load("relay12.tag");
                // As Device > Calibration finds it: the relay, then its two empty slots (DetectDevicesService), then the wizard opens its port.
                var targets = new DeviceTargetRepository();
                targets.AddTarget(new DeviceTarget(description, null));
                Assert.Single(new DetectDevicesService(targets).DetectStartingFromMainDevice(device, _ => { }));
                device.TryOpenPort();
                answer.Start();

                using var wizard = new WizardForm(new IWizardPage[] { new PageSelect(description, device) }, description);
                wizard.Show();
                Application.DoEvents();
                steps(wizard, line, device);
                return boxes;
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>A setting of the second input (or of the channel given) as the relay holds it.</summary>
        internal static float Read(Device device, string name, int index = 1)
        {
            var parameter = new Parameter(name, typeof(float), index);
            Assert.True(device.OpenAndRead(parameter), parameter.Error);
            return float.Parse(parameter.Value, CultureInfo.CurrentCulture);
        }

        private static IEnumerable<Control> Descendants(Control control) =>
            control.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));

        internal static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(owner);

        internal static void Invoke(object owner, string name, params object?[] arguments) =>
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(owner, arguments);
    }
}
