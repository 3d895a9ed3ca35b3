/*
 * Exposes parameters grouped into arrays keyed by string name.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.Calibrating;

public interface IParameterCollection
{
    Dictionary<string, Parameter[]> Parameters { get; }
}
