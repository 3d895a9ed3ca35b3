/*
 * Checks whether the remote variables configured for a Modbus master need more requests than the
 * device allows. Each model adds up to three requests: one for an enabled period, one for a
 * command variable and one for on-change sending. The running total is compared with the device's
 * MaxRequestCount after every model. Once the limit is passed, an
 * AllowedRequestCountWasExceededEvent is raised for that model and for every later model.
 */
using System.Collections.Generic;
using Owen.General;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Master
{
    public sealed class CalculateRequestCountService
    {
        private readonly DeviceDescription _deviceDescription;

        public CalculateRequestCountService(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }

        public void Calculate(IEnumerable<RemoteVariableModel> remoteVariableModels)
        {
            // A negative maximum means the device sets no limit, so no event is ever raised.
            var maxRequestCount = _deviceDescription.MasterModbus.MaxRequestCount;
            bool IsMaxRequestCountDefined()
            {
                return maxRequestCount >= 0;
            }

            int currentRequestCount = 0;
            foreach (var remoteVariableModel in remoteVariableModels)
            {
                currentRequestCount += GetRequestCount(remoteVariableModel);
                // Example: with a maximum of 2 and models needing 2, 1 and 0 requests, the totals
                // are 2, 3 and 3. The event is raised for the second and third models.
                if (IsMaxRequestCountDefined() && currentRequestCount > maxRequestCount)
                {
                    DomainEvents.RaiseWithDeferredCreation(() => new AllowedRequestCountWasExceededEvent());
                }
            }
        }

        /// <summary>
        /// Returns 0 to 3, one for each feature the model has switched on.
        /// </summary>
        private static int GetRequestCount(RemoteVariableModel model)
        {
            int requestCount = 0;
            if (model.IsPeriodEnabled())
            {
                requestCount++;
            }
            if (model.VariableAsCommand != default)
            {
                requestCount++;
            }
            if (model.ByChanging)
            {
                requestCount++;
            }
            return requestCount;
        }
    }
}
