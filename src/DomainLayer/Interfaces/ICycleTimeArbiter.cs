/*
 * Gives the simulator's minimum cycle time and a full path string.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface ICycleTimeArbiter
{
    uint GetSimulatorMinCycleTime();
    string ToFullPathString();
}
