/*
 * Runs one simulation step task with a cancellation token source.
 */
using System.Threading;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface ISimulationController
{
    Task RunSimulationStep(Func<Task> task, CancellationTokenSource cancellation);
}
