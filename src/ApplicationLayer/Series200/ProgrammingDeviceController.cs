/*
 * Adapts a device link to IProgrammingController by running the loader's stream write
 * synchronously on the caller's thread and returning a task that has already completed.
 */
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    internal sealed class ProgrammingDeviceController : IProgrammingController
    {
        readonly IDeviceCommunication _deviceCommunication;
        public ProgrammingDeviceController(IDeviceCommunication deviceCommunication)
        {
            _deviceCommunication = deviceCommunication;
        }
        public Task<bool> Programming(Stream framesStream, IDeviceLoader configurationLoader, IMessageStreamOut errorStreamOut)
        {
            var taskCompletionSource = new TaskCompletionSource<bool>();
            try {
                // One step per configuration parameter plus 101 more; with 12 parameters the
                // maximum is 100 + 12 + 1 = 113.
                configurationLoader.SetProgressMaxValue(100 + configurationLoader.GetConfigurationParametersCount() + 1);
                configurationLoader.WriteStreamToDevice(framesStream, _deviceCommunication);
                taskCompletionSource.SetResult(true);
            }
            catch (Exception e) {
                taskCompletionSource.SetResult(false);
                errorStreamOut.WriteMessage(e.GetBaseException().Message);
            }
            return taskCompletionSource.Task;
        }
    }
}
