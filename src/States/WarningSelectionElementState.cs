using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	/// Состояние элемента, который находится в состоянии "предупреждение" и выделен.
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class WarningSelectionElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element.
		/// </summary>
		private static readonly BaseElementState _instance = new WarningSelectionElementState();

		private WarningSelectionElementState()
		{ }

		/// <summary>
		/// Экземпляр.
		/// </summary>
		public static BaseElementState Instance { get { return _instance; } }

		#endregion
		#region Transitions from this state

		/// <summary>
		/// Процессинг события снятия выделения.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void HandleDeselect(Element element)
		{
			// Deselecting keeps the warning and only drops the selection.
			ChangeState(element, WarningElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// Selected warning look: selection fill with the warning selection stroke.
			Refresh(element, NativeMethods.SelectionFillStyle, NativeMethods.WarningSelectionStrokeStyle);
		}

		/// <summary>
		/// Установка обычного состояния элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetDefaultState(Element element)
		{
			// Clearing the warning keeps the selection, so the element goes to the plain selected
			// state.
			ChangeState(element, DefaultSelectionElementState.Instance);
		}

		/// <summary>
		/// Процессинг события перехода в состояние "ошибка".
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetErrorState(Element element)
		{
			// An error replaces the warning but keeps the selection.
			ChangeState(element, ErrorSelectionElementState.Instance);
		}

		#endregion
	}
}
