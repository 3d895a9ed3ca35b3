using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Reads the clock of the connected device and writes it: the date and time shown, or the computer's. The device
    /// keeps its time zone unless the computer's time is written, which brings the computer's time zone with it.
    /// </summary>
    internal sealed class DateTimeForm : Form
    {
        private readonly IFormView _mainForm;
        private readonly DateTimePicker _dateTimePicker;
        private TimeContainer? _timeContainer;
        private TimeSpan _timeZone;

        public DateTimeForm(IFormView mainForm)
        {
            _mainForm = mainForm;
            Text = Brand.Current.AppTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            _dateTimePicker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = Resources.String204, Width = 200 };
            var read = new Button { Text = Resources.ReadDateAndTime, AutoSize = true };
            var write = new Button { Text = Resources.WriteDateAndTimeToDevice, AutoSize = true };
            var synchronize = new Button { Text = Resources.SynchronizeDateAndTimeWithComputer, AutoSize = true };
            read.Click += async (_, _) => await RunAsync(ReadAsync);
            write.Click += async (_, _) => await RunAsync(WriteAsync);
            synchronize.Click += async (_, _) => await RunAsync(SynchronizeAsync);

            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
            layout.Controls.AddRange(new Control[] { _dateTimePicker, read, write, synchronize });
            Controls.Add(layout);
            Load += async (_, _) => await RunAsync(ReadAsync);
        }

        private TimeContainer GetTimeContainer()
        {
            var deviceDescription = _mainForm.ConnectedDescription ?? throw new InvalidOperationException(Resources.String39);
            return _timeContainer ??= new TimeContainerFactory(deviceDescription, new DescriptionItemFileRepository()).CreateTimeContainer();
        }

        private async Task ReadAsync()
        {
            var dateTime = await _mainForm.Device.ReadDateTimeAsync(GetTimeContainer());
            _dateTimePicker.Value = dateTime.Date;
            _timeZone = dateTime.TimeZone;
        }

        private Task WriteAsync()
        {
            return _mainForm.Device.WriteDateTimeAsync(GetTimeContainer(), new RealDateTime(_dateTimePicker.Value, _timeZone));
        }

        private Task SynchronizeAsync()
        {
            var now = DateTime.Now;
            _dateTimePicker.Value = now;
            _timeZone = TimeZoneInfo.Local.GetUtcOffset(now);
            return WriteAsync();
        }

        /// <summary>Runs an exchange with the device with the form locked; a failure is shown and leaves the form as it was.</summary>
        private async Task RunAsync(Func<Task> action)
        {
            Enabled = false;
            try
            {
                await action();
            }
            catch (Exception exception)
            {
                MessageBoxEx.Show(exception.GetBaseException().Message, Brand.Current.AppTitle, MessageBoxButtons.OK, OwenSystemImages.Exclamation, this);
            }
            finally
            {
                Enabled = true;
            }
        }
    }
}
