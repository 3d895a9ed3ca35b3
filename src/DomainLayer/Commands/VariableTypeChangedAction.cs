/*
 * Undoable history step that switches a variable's type between two values. The given handler is
 * subscribed to VariableTypeChangedEvent only while the property is assigned.
 */
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;

namespace ProgramRelayFBD.DomainLayer.Commands;

internal sealed class VariableTypeChangedAction : IHistoryCommand
{
	private readonly BaseVariableInfo _variable;

	private readonly VariableType _oldType;

	private readonly VariableType _newType;

	private readonly IDomainEventHandler<VariableTypeChangedEvent> _handler;

	public VariableTypeChangedAction(BaseVariableInfo variable, VariableType oldType, VariableType newType,
		IDomainEventHandler<VariableTypeChangedEvent> handler)
	{
		_variable = variable;
		_handler = handler;
		_oldType = oldType;
		_newType = newType;
	}

	public bool Execute()
	{
		// The registration is disposed right after the assignment, so on both execute and undo the
		// handler sees only events raised during this change.
		using(DomainEvents.RegisterHandler<VariableTypeChangedEvent>(_handler.Handle))
		{
			_variable.TypeVariable = _newType;
		}

		return true;
	}

	public bool UnExecute()
	{
		using(DomainEvents.RegisterHandler<VariableTypeChangedEvent>(_handler.Handle))
		{
			_variable.TypeVariable = _oldType;
		}

		return true;
	}
}
