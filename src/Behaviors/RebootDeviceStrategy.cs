/*
 * Waits for a rebooted device to answer again under the same name. Both strategies call
 * TestConnection once per attempt and compare the reported name with the one read beforehand,
 * ignoring case. They treat the listed connection exceptions as failed attempts and pause one
 * second between attempts. The USB variant first closes the port and waits five seconds.
 */
using System;
using System.Threading;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class RebootUsbDeviceStrategy : IRebootDeviceStrategy
    {
        public bool WaitingReboot(Device device, int time, WaitHandle wait = null)
        {
            // Read before the port is closed, because the name reported after the reboot is
            // compared with it.
            var deviceName = device.Dev.Value;
            //Закрываем порт, посылая предварительно команду на перезагрузку.
            try
            {
                // If ClosePort throws one of the caught exceptions, the five-second sleep is
                // skipped.
                device.ClosePort();
                Thread.Sleep(5000);
            }
            catch (InvalidOperationException)
            {
            }
            catch (System.IO.IOException)
            {
            }

            // Post-decrement makes time+1 attempts: time=3 tries with 3, 2, 1 and 0. A negative
            // time returns false without trying.
            while (time-- >= 0)
            {
                string rebootDeviceName;
                try
                {
                    if (device.TestConnection(out rebootDeviceName) &&
                        string.Equals(deviceName, rebootDeviceName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (System.IO.IOException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }

                if (wait != null)
                {
                    // A signaled handle ends the wait with true, without a confirmed connection.
                    // Otherwise the full second passes, including after the last failed attempt.
                    if (wait.WaitOne(1000))
                    {
                        return true;
                    }
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }

            return false;
        }
    }

    internal sealed class RebootDeviceStrategy : IRebootDeviceStrategy
    {
        public bool WaitingReboot(Device device, int time, WaitHandle wait)
        {
            // Unlike the USB variant, this one does not close the port or wait before polling.
            var deviceName = device.Dev.Value;
            // Every failed attempt, also one that throws, is followed by the one-second pause.
            while (time-- >= 0)
            {
                try
                {
                    string rebootDeviceName;
                    if (device.TestConnection(out rebootDeviceName) && string.Equals(deviceName, rebootDeviceName,
                            StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                catch (ArgumentException)
                {
                }
                catch (System.IO.IOException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }

                if (wait != null)
                {
                    if (wait.WaitOne(1000))
                    {
                        return true;
                    }
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }

            return false;
        }
    }
}
