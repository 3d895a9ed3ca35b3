using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	/// Состояние элемента, который находится в состоянии "предупреждение".
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class WarningElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element.
		/// </summary>
		private static readonly BaseElementState _instance = new WarningElementState();

		private WarningElementState()
		{ }

		/// <summary>
		/// Экземпляр.
		/// </summary>
		public static BaseElementState Instance { get { return _instance; } }

		#endregion
		#region Transitions from this state

		/// <summary>
		/// Процессинг события выбора.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void HandleSelect(Element element)
		{
			// Selecting keeps the warning and moves to its selected variant.
			ChangeState(element, WarningSelectionElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// The shared warning stroke is cloned so the element receives its own copy of the
			// style.
			Refresh(element, null, (Nevron.GraphicsCore.NStrokeStyle)NativeMethods.WarningStrokeStyle.Clone());
		}

		/// <summary>
		/// Процессинг события перехода в обычное состояние.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetDefaultState(Element element)
		{
			// Clearing the warning returns to the plain state; an error replaces the warning.
			ChangeState(element, DefaultElementState.Instance);
		}

		/// <summary>
		/// Процессинг события перехода в состояние "ошибка".
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetErrorState(Element element)
		{
			ChangeState(element, ErrorElementState.Instance);
		}

		#endregion
	}
}
