/*
 * Enumerable collection of toolbar commands as Guid, NCommand and toolbar name triples, with add
 * and clear.
 */
using System;
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface IToolbarCommandCollection : IEnumerable<(Guid, NCommand, string)>
{
    void Add(Guid commandUId, NCommand command, string toolbarName);

    void Clear();
}
