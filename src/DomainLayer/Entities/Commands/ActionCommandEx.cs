using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.DomainLayer.Entities.Commands;

/// <summary>
/// The guard runs again inside Execute, so calling Execute directly while the command is
/// unavailable does nothing.
/// </summary>
internal sealed class ActionCommandEx : ICommand
{
	private readonly Action _action;

	private readonly Func<bool> _canAction;

	public ActionCommandEx(Action action, Func<bool> canAction)
	{
		if(action is null)
		{
			throw new ArgumentNullException(nameof(action));
		}

		if(canAction is null)
		{
			throw new ArgumentNullException(nameof(canAction));
		}

		_action = action;
		_canAction = canAction;
	}

	/// <summary>
	/// Метод выполнения команды
	/// </summary>
	public void Execute()
	{
		if(_canAction())
		{
			_action();
		}
	}

	/// <summary>
	/// Проверка возможности выполнения команды
	/// </summary>
	/// <returns>True если команду можно выполнить, в противном случае - false</returns>
	public bool CanExecute()
	{
		return _canAction();
	}
}
