using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	/// Состояние элемента, который находится в состоянии "ошибка" и выделен.
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class ErrorSelectionElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element.
		/// </summary>
		private static readonly BaseElementState _instance = new ErrorSelectionElementState();

		private ErrorSelectionElementState()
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
			// Deselecting keeps the error and only drops the selection.
			ChangeState(element, ErrorElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// Selected error look: error selection fill with the error selection stroke.
			Refresh(element, NativeMethods.ErrorSelectionFillStyle, NativeMethods.ErrorSelectionStrokeStyle);
		}

		/// <summary>
		/// Установка обычного состояния элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetDefaultState(Element element)
		{
			// Clearing the error keeps the selection, so the element goes to the plain selected
			// state.
			ChangeState(element, DefaultSelectionElementState.Instance);
		}

		/// <summary>
		/// A warning replaces the error but keeps the selection.
		/// </summary>
		public override void SetWarningState(Element element)
		{
			ChangeState(element, WarningSelectionElementState.Instance);	
		}

		#endregion
	}
}
