/*
 * Supplies a fixed, growing list of delays between retry attempts: 50, 300, 700, 3000 and 10000,
 * produced lazily by an iterator on each enumeration.
 */
using System.Collections.Generic;
using AQteck.OnlineDebugOpenHost;

namespace ProgramRelayFBD.InfrastructureLayer.OnlineDebugging
{
    public sealed class DataCommandAttemptTimeoutProvider : IAttemptTimeoutProvider
    {
        public IEnumerable<int> GetTimeoutBetweenAttempts()
        {
            yield return 50;
            yield return 300;
            yield return 700;
            yield return 3000;
            yield return 10000;
        }
    }
}
