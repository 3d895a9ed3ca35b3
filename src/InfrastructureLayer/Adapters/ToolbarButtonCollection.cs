/*
 * Collects toolbar commands as (unique id, command, toolbar name) tuples in the order they are
 * added and hands them out by enumeration.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using System.Collections;
using System.Collections.Generic;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal sealed class ToolbarButtonCollection : IToolbarCommandCollection {

	/// <summary>
	/// No lookup or duplicate check is done, so adding the same id twice yields two entries.
	/// </summary>
	private readonly List<(System.Guid, NCommand, string)> _entries;

	public ToolbarButtonCollection() {
		_entries = new List<(System.Guid, NCommand, string)>();
	}

	public void Add(System.Guid commandUId, NCommand command, string toolbarName) {
		_entries.Add((commandUId, command, toolbarName));
	}

	public void Clear() {
		_entries.Clear();
	}

	public IEnumerator<(System.Guid, NCommand, string)> GetEnumerator() {
		return _entries.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return GetEnumerator();
	}

}
