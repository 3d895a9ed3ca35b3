/*
 * Checks that the connected device runs the program open in the editor and, if so, builds the
 * object that allows online debugging. Verify opens the transport, reads the device's program
 * hash, compares it with the project, then reads the device's debug info and passes the transport,
 * that info and a timeout provider to AllowedOnlineDebugMode. Failures that arrive as an
 * AggregateException are turned into OnlineDebuggingException messages for the user. The finally
 * block closes the connection in every outcome, including success, after the returned object has
 * been built.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AQteck.DeviceModules;
using AQteck.DeviceModules.Models;
using AQteck.OnlineDebugOpenHost;
using AQteck.OnlineDebugOpenHost.Commands;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.Properties;

#nullable enable
namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging;

public sealed class DisabledOnlineDebugMode
{
    private readonly IDebuggingTransport _transport;

    public DisabledOnlineDebugMode(IDebuggingTransport transport)
    {
        _transport = transport;
    }
    
    public async Task<AllowedOnlineDebugMode?> Verify(IOnlineDebuggingSchemeView debuggingSchemeView,
        IProgramVerification programVerification, CancellationToken cancellationToken)
    {
        try
        {
            _transport.OpenConnection();
            // A single parser instance serves both the verify and the debug-info commands.
            var handlingCommandResponceParser = new CommandResponceParser();
            
            var programHash = await new VerifyCommand(_transport, handlingCommandResponceParser)
                .Execute(cancellationToken).WithAggregatedExceptions();

            if (!programVerification.CheckProgramByHash(programHash))
            {
                // A hash mismatch is raised here directly and does not pass through the status
                // mapping below.
                throw new OnlineDebuggingException(
                    string.Format(Properties.Resources.ProgramsAreNotCompatible, Brand.Current.AppTitle));
            }

            var deviceDebugInfo = await new ReadDebugInfoCommand(_transport, handlingCommandResponceParser)
                .Execute(cancellationToken).WithAggregatedExceptions();
            var factory = new DataCommandAttemptTimeoutProvider();
            
            return new AllowedOnlineDebugMode(_transport, deviceDebugInfo, factory);
        }
        catch (AggregateException e)
        {
            // Flattening and taking the base inner exception strips nested task wrapping, so the
            // switch sees the exception that actually caused the failure.
            var baseInnerException = e.Flatten().GetBaseInnerException();
            switch (baseInnerException)
            {
                // The status-specific case must stay ahead of the general DebugCommandException
                // case, or the general case would catch it first.
                case DebugCommandException { CommandStatus: DebugCommandStatus.DeviceDoesNotContainProgram }:
                    throw new OnlineDebuggingException(Resources.OnlineDebug_DeviceDoesNotContainProgram);
                case DebugCommandException _:
                    throw new OnlineDebuggingException(Resources.OnlineDebug_ShouldUpdateFirmware, baseInnerException);
                case TimeoutException _:
                    throw new OnlineDebuggingException(Resources.OnlineDebug_ModeWasNotRunned);
                case CommandNotAcceptedException _:
                case NotSupportedException _:
                    throw new OnlineDebuggingException(Resources.OnlineDebug_ShouldUpdateFirmware, baseInnerException);
                default:
                    // Any other cause rethrows the original AggregateException unchanged.
                    throw;
            }
        }
        finally
        {
            _transport.CloseConnection();
        }
    }
}
