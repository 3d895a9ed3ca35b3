/*
 * Contract for reading, writing and resetting Parameter values, singly or in batches, with OpenAnd
 * variants; each reports success as a bool, and the batch write returns a sequence of bools.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Interfaces
{
    public interface IParametersCommunication
    {
        bool OpenAndRead(IEnumerable<Parameter> parameters);
        bool OpenAndRead(Parameter p);
        IEnumerable<bool> OpenAndWrite(IEnumerable<Parameter> parameters);
        bool OpenAndWrite(Parameter p);
        bool ReadParameter(Parameter p);
        bool ResetParameter(Parameter p);
        bool WriteParameter(Parameter p);
    }
}
