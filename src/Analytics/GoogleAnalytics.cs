/*
 * Sends usage data through the GoogleMeasurementProtocol library. Setup has to run before
 * SendEvent or SendExceptionInfo, because it creates the request factory and the client id that
 * both of them use. Setup posts a "Client" event first. It then posts a batch of system facts,
 * which stops once a saved settings flag is set: the OS version, the first CPU name, the
 * application version, the runtime version, and each screen's resolution. Every request is posted
 * with the same client id.
 */
using GoogleMeasurementProtocol;
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.EventTracking;
using GoogleMeasurementProtocol.Parameters.Exceptions;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;
using ProgramRelayFBD.Properties;
using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.Analytics
{
    public class GoogleAnalytics : IAnalytics
    {
        private GoogleAnalyticsRequestFactory _factory;
        private ClientId _clientId;

        public async Task Setup()
        {
            var code = "YOUR_MEASUREMENT_ID";
            _factory = new GoogleAnalyticsRequestFactory(code);
            var eventRequest = _factory.CreateRequest("event");
            eventRequest.Parameters.Add(new EventCategory("Client"));
            eventRequest.Parameters.Add(new EventAction("Client"));
            // The client id is the decimal text of the machine-name hash XOR the user-name hash,
            // so it can be negative. The same machine and user give the same id whenever these
            // hashes match.
            var seed = Environment.MachineName.GetHashCode() ^ Environment.UserName.GetHashCode();
            _clientId = new ClientId(seed.ToString());
            // The client event is posted before the system data. If this post fails,
            // SendInitialSystemData does not run.
            await eventRequest.PostAsync(_clientId);
            await SendInitialSystemData();
        }

        /// <summary>
        /// The category is used as both label and category, and the data string becomes the action.
        /// For example, ("MacroDownload", "x") posts label and category "MacroDownload" with action
        /// "x".
        /// </summary>
        public async Task SendEvent(string category, string data)
        {
            var eventRequest = _factory.CreateRequest("event");
            eventRequest.Parameters.Add(new EventLabel(category));
            eventRequest.Parameters.Add(new EventCategory(category));
            eventRequest.Parameters.Add(new EventAction(data));
            await eventRequest.PostAsync(_clientId);
        }

        public async Task SendExceptionInfo(Exception e)
        {
            // The description holds e.ToString() and, when there is an inner exception, that
            // exception's ToString() on the following line.
            var exceptionRequest = _factory.CreateRequest("exception", null);
            var sb = new StringBuilder();
            sb.AppendLine(e.ToString());
            if (e.InnerException != null)
            {
                sb.AppendLine(e.InnerException.ToString());
            }

            var exceptionMessage = sb.ToString();
            exceptionRequest.Parameters.Add(new ExceptionDescription(exceptionMessage));
            await exceptionRequest.PostAsync(_clientId);
        }

        private async Task SendInitialSystemData()
        {
            // Once the flag is saved, the system facts are skipped on every later Setup call.
            if (Settings.Default.GoogleAnalyticsInitialInfoSet)
            {
                return;
            }

            var eventRequestSystemVersion = _factory.CreateRequest("event");
            eventRequestSystemVersion.Parameters.Add(new EventLabel("OS"));
            eventRequestSystemVersion.Parameters.Add(new EventCategory("OS"));
            eventRequestSystemVersion.Parameters.Add(new EventAction(Environment.OSVersion.VersionString));
            var cpuRequest = _factory.CreateRequest("event");
            // Win32_Processor is read through WMI, and the break below keeps only the first
            // processor's Name. If the query returns no rows, cpuRequest is posted with no
            // parameters.
            using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor"))
            {
                foreach (var info in searcher.Get())
                {
                    var processor = info["Name"].ToString();
                    cpuRequest.Parameters.Add(new EventLabel("CPU"));
                    cpuRequest.Parameters.Add(new EventCategory("CPU"));
                    cpuRequest.Parameters.Add(new EventAction(processor));
                    break;
                }
            }

            var appVersionRequest = _factory.CreateRequest("event");
            appVersionRequest.Parameters.Add(new EventLabel("Version"));
            appVersionRequest.Parameters.Add(new EventCategory("Version"));
            appVersionRequest.Parameters.Add(new EventAction(NativeMethods.ApplicationVersion.ToString()));
            var frameworkVersionRequest = _factory.CreateRequest("event");
            frameworkVersionRequest.Parameters.Add(new EventLabel("dotnet"));
            frameworkVersionRequest.Parameters.Add(new EventCategory("dotnet"));
            frameworkVersionRequest.Parameters.Add(new EventAction(GetRunningFrameworkVersion()));
            // The four requests are built first and then posted in sequence, followed by one
            // request for each screen.
            await eventRequestSystemVersion.PostAsync(_clientId);
            await cpuRequest.PostAsync(_clientId);
            await appVersionRequest.PostAsync(_clientId);
            await frameworkVersionRequest.PostAsync(_clientId);
            await SendScreensInfo();
            // The flag is set and saved only after every post above has completed. If any post
            // throws, the method exits before this point, so the whole batch is sent again on the
            // next Setup.
            Settings.Default.GoogleAnalyticsInitialInfoSet = true;
            Settings.Default.Save();
        }

        private static string GetRunningFrameworkVersion()
        {
            // Takes the file version attribute of the assembly that defines object. If that
            // attribute is missing, it falls back to Environment.Version.
            var version = typeof(object).Assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false)
                .OfType<AssemblyFileVersionAttribute>()
                .FirstOrDefault()?.Version ?? Environment.Version.ToString();

            return version;
        }

        /// <summary>
        /// Posts one event per attached screen, in the order of Screen.AllScreens. The action is
        /// the bounds size, such as "1920x1080".
        /// </summary>
        private async Task SendScreensInfo()
        {
            foreach (var screen in Screen.AllScreens)
            {
                var screenResolutionRequest = _factory.CreateRequest("event");
                screenResolutionRequest.Parameters.Add(new EventLabel("screenResolution"));
                screenResolutionRequest.Parameters.Add(new EventCategory("screenResolution"));
                screenResolutionRequest.Parameters.Add(new EventAction($"{screen.Bounds.Width}x{screen.Bounds.Height}"));
                await screenResolutionRequest.PostAsync(_clientId);
            }
        }
    }
}
