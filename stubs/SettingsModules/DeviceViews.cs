// Stand-in for the maker's settings modules: the device's password and its clock.
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;

namespace SettingsModules
{
    /// <summary>Sets the device's password: the old one (empty when it has none) and the new one.</summary>
    [Export(typeof(IModule))]
    [ExportMetadata("ModuleName", "PasswordView")]
    [ExportMetadata("Company", "")]
    [ExportMetadata("Company_old", "")]
    public sealed class PasswordView : SettingsModule
    {
        public override string GetTypeName() => "Password";

        protected override Control CreateContent(IModuleHost host)
        {
            var passwordHost = (IPasswordConteinerHost)host;
            var oldPassword = new TextBox { UseSystemPasswordChar = true, Width = 200 };
            var newPassword = new TextBox { UseSystemPasswordChar = true, Width = 200 };
            var set = new Button { Text = "Set password", AutoSize = true };
            set.Click += (_, _) => Run(host, () => passwordHost.SetNewPasswordForDevice(newPassword.Text, oldPassword.Text, CancellationToken.None),
                "The device's password is set.");
            return Stack(new Label { Text = "Old password", AutoSize = true }, oldPassword, new Label { Text = "New password", AutoSize = true }, newPassword, set);
        }
    }

    /// <summary>Reads the device's clock and sets it to the time given.</summary>
    [Export(typeof(IModule))]
    [ExportMetadata("ModuleName", "RealTimeClockView")]
    [ExportMetadata("Company", "")]
    [ExportMetadata("Company_old", "")]
    public sealed class RealTimeClockView : SettingsModule
    {
        public override string GetTypeName() => "Clock";

        protected override Control CreateContent(IModuleHost host)
        {
            var clockHost = (IDateTimeContainerHost)host;
            var time = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "yyyy-MM-dd HH:mm:ss", Width = 200 };
            var read = new Button { Text = "Read", AutoSize = true };
            var write = new Button { Text = "Write", AutoSize = true };
            read.Click += (_, _) => Run(host, async () => time.Value = (await clockHost.ReadDateTimeAsync()).Date);
            write.Click += (_, _) => Run(host, () => clockHost.WriteDateTimeAsync(new RealDateTime(time.Value, TimeZoneInfo.Local.GetUtcOffset(time.Value))),
                "The device's clock is set.");
            return Stack(new Label { Text = "Device time", AutoSize = true }, time, read, write);
        }
    }
}
