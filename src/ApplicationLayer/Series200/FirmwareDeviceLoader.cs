/*
 * Device loader used for firmware writes. It reports no configuration parameters, and its
 * configuration and progress methods do nothing. Writing the stream opens a firmware form titled
 * with the firmware version. It then passes the form, this loader, the device link and the frames
 * to the settings facade's StoreToDevice through a ProgrammingPresenter.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.Properties;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class FirmwareDeviceLoader : IDeviceLoader
    {
        readonly IProjectSettingsFacade _formPresenter;
        readonly string _version;
        internal FirmwareDeviceLoader(string version, IProjectSettingsFacade formPresenter)
        {
            _formPresenter = formPresenter;
            _version = version;
        }
        /// <summary>
        /// Left empty, so a firmware write sends no configuration. GetConfigurationParametersCount
        /// returns 0 to match, which keeps ProgrammingDeviceController's progress maximum at 100 +
        /// 0 + 1 = 101.
        /// </summary>
        public void WriteConfiguration(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
        }
        public void WriteConfigurationWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
        }
        public int GetConfigurationParametersCount()
        {
            return 0;
        }
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            yield break;
        }
        public void SetProgressMaxValue(int value)
        {
        }
        public void SetProgressValue(int value, string message)
        {
        }
        public void StartMarqueeProgress()
        {
        }
        public void WriteStreamToDevice(Stream framesStream, IDeviceCommunication deviceCommunication)
        {
            // The form is passed to ProgrammingPresenter in the place where ProjectDeviceLoader
            // passes its programming view.
            var firmwarePresenter = new FirmwareForm
            {
                Text = Resources.String248 + " " + _version,
                Content = Resources.FirmwareUpdateMessageOldDevices
            };
            _formPresenter.StoreToDevice(new ProgrammingPresenter(firmwarePresenter, this, deviceCommunication, framesStream));
        }
    }
}
