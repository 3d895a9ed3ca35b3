/*
 * Keeps additional file records in an in-memory list and refuses to add a record that is already
 * present. GetAllRecords hands out the live list rather than a copy, so records added later show
 * up through an enumerable obtained earlier.
 */
using System;
using System.Collections.Generic;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    internal sealed class AdditionalFileRecordRepository : IAdditionalFileRecordRepository
    {
        private readonly List<AdditionalFileRecord> _additionalFiles = new List<AdditionalFileRecord>();

        public IEnumerable<AdditionalFileRecord> GetAllRecords() => _additionalFiles;

        public void AddRecord(AdditionalFileRecord record)
        {
            // IndexOf compares with the record type's Equals, so what counts as a duplicate
            // depends on how AdditionalFileRecord defines equality.
            if (_additionalFiles.IndexOf(record) >= 0)
            {
                throw new InvalidOperationException();
            }
            _additionalFiles.Add(record);
        }
    }
}
