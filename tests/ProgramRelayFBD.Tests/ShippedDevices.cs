using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.Tests
{
    /// <summary>The device descriptions shipped beside the program (Targets), as File > New reads them.</summary>
    internal static class ShippedDevices
    {
        public static DeviceDescription Load(string tag)
        {
            using var stream = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Targets", tag));
            return DeviceDescription.LoadDescription(stream);
        }
    }

    /// <summary>A project's network devices when none are set up.</summary>
    internal sealed class NoNetworkDevices : INetworkDevicesInfo
    {
        public IEnumerable<T> GetDeviceOptions<T>() => Enumerable.Empty<T>();
    }
}
