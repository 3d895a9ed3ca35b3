/*
 * Source that returns its values as a sequence of strings.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public interface IValueSource
    {
        IEnumerable<string> GetAll();
    }
}
