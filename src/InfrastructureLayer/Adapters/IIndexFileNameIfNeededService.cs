/*
 * Returns an indexed variant of a file name when one is needed.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IIndexFileNameIfNeededService
    {
        string Index(string sourceFileName);
    }
}
