/*
 * Passes each IAnalytics call on to a fixed list of analytics sinks, one after another, awaiting
 * each before starting the next. Exceptions thrown by the sinks are caught and dropped, so callers
 * are not stopped by analytics failures. Setup may run only once on each instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Analytics
{
    public class CombinedAnalyticsDecorator : IAnalytics
    {
        private readonly List<IAnalytics> _analyticses;
        private bool _isInitialized;

        public CombinedAnalyticsDecorator(IEnumerable<IAnalytics> analyticses)
        {
            // The sequence is copied into a list once, so later changes to the caller's collection
            // do not reach this object. A null sequence throws here.
            var analyticsList = analyticses?.ToList() ?? throw new NullReferenceException(nameof(analyticses));
            _analyticses = analyticsList;
        }

        public async Task Setup()
        {
            // A second Setup call throws, even when the first one ended in a caught sink failure.
            if (_isInitialized)
            {
                throw new InvalidOperationException("initialized");
            }

            // If one sink throws, the catch ends the loop, so later sinks are not set up. The
            // instance is still marked initialized below.
            try
            {
                foreach (var analytics in _analyticses)
                {
                    await analytics.Setup();
                }
            }
            catch (Exception)
            {
                // ignored
            }

            _isInitialized = true;
        }

        public async Task SendEvent(string category, string data)
        {
            try
            {
                // The same rule applies as in Setup: an exception from one sink skips the
                // remaining sinks for this event.
                foreach (var analytics in _analyticses)
                {
                    await analytics.SendEvent(category, data);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public async Task SendExceptionInfo(Exception e)
        {
            try
            {
                foreach (var analytics in _analyticses)
                {
                    await analytics.SendExceptionInfo(e);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
