/*
 * The contract behind every analytics sink: one setup call, then events and exception reports.
 */
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.Analytics
{
    public interface IAnalytics
    {
        Task Setup();
        Task SendEvent(string category, string data);
        Task SendExceptionInfo(Exception e);
    }
}
