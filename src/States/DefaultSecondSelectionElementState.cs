using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	/// Состояние вторичного выбора "обычного состояния" элемента.
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class DefaultSecondSelectionElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance for all elements; the private constructor stops a second one from
		/// being created.
		/// </summary>
		private static readonly BaseElementState _instance = new DefaultSecondSelectionElementState();

		/// <summary>
		/// Конструктор.
		/// </summary>
		private DefaultSecondSelectionElementState()
		{ }

		/// <summary>
		/// Экземпляр.
		/// </summary>
		public static BaseElementState Instance { get { return _instance; } }

		#endregion
		#region Transitions from this state

		/// <summary>
		/// Обработка события выбора.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void HandleSelect(Element element)
		{
			// A plain select from second selection goes back to the first selected state, not a
			// new one.
			ChangeState(element, DefaultSelectionElementState.Instance);
		}

		/// <summary>
		/// Обработка снятия выделения.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void HandleDeselect(Element element)
		{
			ChangeState(element, DefaultElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// A null fill is passed, so only the highlight stroke marks this state.
			Refresh(element, null, NativeMethods.StyleHighlight);
		}

		/// <summary>
		/// Установка состояния "ошибка" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetErrorState(Element element)
		{
			// Error and warning keep the element selected by using their selection variants.
			ChangeState(element, ErrorSelectionElementState.Instance);
		}

		/// <summary>
		/// Установка состояния "предупреждение" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetWarningState(Element element)
		{
			ChangeState(element, WarningSelectionElementState.Instance);
		}

		/// <summary>
		/// Установка состояния "включен" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void TurnOnState(Element element)
		{
			ChangeState(element, TurnOnElementState.Instance);
		}

		/// <summary>
		/// Установка состояния "выключен" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void TurnOffState(Element element)
		{
			ChangeState(element, TurnOffElementState.Instance);
		}

		/// <summary>
		/// Установить состояние "обнаружен" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetFoundState(Element element)
		{
			// Only this state and the plain one lead to "found"; the other states do not override
			// this handler here.
			ChangeState(element, FoundElementState.Instance);
		}

		#endregion
	}
}
