/*
 * Sets up consistency data from a repository of additional file records.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public interface ISetupConsistenceData
{
    void SetupConsistenceData(IAdditionalFileRecordRepository filesRepository);
}
