using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using Microsoft.Win32;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.PresentationLayer;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// The settings of the application that outlive a session: the device the program talks to with its port
    /// settings, the recent projects, the visibility of the variables and watch panels and the look of the
    /// library. Every value is kept under the user's key (<see cref="NativeMethods.KeyUserData"/>) as soon as it
    /// changes; the port settings are kept whenever the connection of the device changes.
    /// </summary>
    public sealed class ConfigApplication
    {
        /// <summary>The number of projects the recent list keeps.</summary>
        private const int RecentFilesCount = 10;

        private static readonly Lazy<ConfigApplication> _instance = new(() => new ConfigApplication());

        private readonly List<string> _recentFiles;

        private ConfigApplication()
        {
            _recentFiles = (Read("RecentFiles", new string[0]) ?? new string[0]).ToList();
            Device = CreateDevice();
        }

        public static ConfigApplication Instance => _instance.Value;

        /// <summary>The device the program communicates with, with the port settings of the last session.</summary>
        public Device Device { get; }

        /// <summary>The colour under the values of the scheme while simulating or debugging.</summary>
        public Color ColorBackgroundValue => Color.FromArgb(Read(nameof(ColorBackgroundValue), Color.LightGreen.ToArgb()));

        public bool IsChangedBackgroundValue
        {
            get => ReadBool(nameof(IsChangedBackgroundValue), true);
            set => Write(nameof(IsChangedBackgroundValue), value.ToString());
        }

        public bool VariablesPanelVisible
        {
            get => ReadBool(nameof(VariablesPanelVisible), true);
            set => Write(nameof(VariablesPanelVisible), value.ToString());
        }

        public bool WatchPanelVisible
        {
            get => ReadBool(nameof(WatchPanelVisible), false);
            set => Write(nameof(WatchPanelVisible), value.ToString());
        }

        /// <summary>The ID of the view command of the library (icons, list, details) the user chose last.</summary>
        public int IdCommandViewLibrary
        {
            get => Read(nameof(IdCommandViewLibrary), 0);
            set => Write(nameof(IdCommandViewLibrary), value);
        }

        /// <summary>True when the library shows its items by default groups, false when it shows them by folders.</summary>
        public bool IsDefaultGroupingLibrary
        {
            get => ReadBool(nameof(IsDefaultGroupingLibrary), true);
            set => Write(nameof(IsDefaultGroupingLibrary), value.ToString());
        }

        /// <summary>Puts the project first in the recent list (once) and rebuilds the recent menu of the form.</summary>
        public void AddRecentFile(Form1 form, string fileName)
        {
            _recentFiles.RemoveAll(item => string.Equals(item, fileName, StringComparison.OrdinalIgnoreCase));
            _recentFiles.Insert(0, fileName);
            if (_recentFiles.Count > RecentFilesCount)
                _recentFiles.RemoveRange(RecentFilesCount, _recentFiles.Count - RecentFilesCount);
            SaveRecentFiles(form);
        }

        public void RemoveRecentFile(Form1 form, string fileName)
        {
            _recentFiles.RemoveAll(item => string.Equals(item, fileName, StringComparison.OrdinalIgnoreCase));
            SaveRecentFiles(form);
        }

        /// <summary>
        /// Fills the recent menu of the form with one command a project (its path as text and tag); the menu is
        /// enabled only when the list holds a project.
        /// </summary>
        public void RecentUpdate(Form1 form)
        {
            if (form == null)
                return;

            var menu = form.menuRecentFile;
            menu.Commands.Clear();
            foreach (var fileName in _recentFiles)
            {
                var command = new NCommand();
                command.Properties.Text = fileName;
                command.Properties.Tag = fileName;
                command.Click += form.OnRecentFile;
                menu.Commands.Add(command);
            }
            menu.Enabled = _recentFiles.Count > 0;
        }

        private void SaveRecentFiles(Form1 form)
        {
            Write("RecentFiles", _recentFiles.ToArray());
            RecentUpdate(form);
        }

        /// <summary>Restores the port settings of the last session and keeps them whenever the connection changes.</summary>
        private static Device CreateDevice()
        {
            var device = new Device();
            var portName = Read<string>("PortName", null);
            if (portName != null)
                device.PortName = portName;
            device.BaudRate = Read(nameof(Device.BaudRate), device.BaudRate);
            device.DataBits = Read(nameof(Device.DataBits), device.DataBits);
            device.Parity = (Parity)Read(nameof(Device.Parity), (int)device.Parity);
            device.StopBits = (SettingSerialPort.StopBits)Read(nameof(Device.StopBits), (int)device.StopBits);
            device.AddressDevice = Read(nameof(Device.AddressDevice), device.AddressDevice);
            device.IpAddress = Read(nameof(Device.IpAddress), device.IpAddress);
            if (ReadBool("IsEthernet", false))
                device.ConnectionService = new EthernetConnectionService();

            device.CurrentConnectionNameChanged += (_, _) =>
            {
                Write(nameof(Device.PortName), device.PortName);
                Write(nameof(Device.BaudRate), device.BaudRate);
                Write(nameof(Device.DataBits), device.DataBits);
                Write(nameof(Device.Parity), (int)device.Parity);
                Write(nameof(Device.StopBits), (int)device.StopBits);
                Write(nameof(Device.AddressDevice), device.AddressDevice);
                Write(nameof(Device.IpAddress), device.IpAddress);
                Write("IsEthernet", (device.ConnectionService is EthernetConnectionService).ToString());
            };
            return device;
        }

        private static T Read<T>(string name, T defaultValue) =>
            Registry.GetValue(NativeMethods.KeyUserData, name, defaultValue) is T value ? value : defaultValue;

        private static bool ReadBool(string name, bool defaultValue) =>
            bool.TryParse(Read(name, defaultValue.ToString()), out var value) ? value : defaultValue;

        private static void Write(string name, object value) => Registry.SetValue(NativeMethods.KeyUserData, name, value);
    }
}
