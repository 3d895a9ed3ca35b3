using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	/// Состояние элемента, который находится в состоянии "ошибка".
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class ErrorElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element.
		/// </summary>
		private static readonly BaseElementState _instance = new ErrorElementState();

		private ErrorElementState()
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
		/// <param name="element">Элемент.</param>
		public override void HandleSelect(Element element)
		{
			// Selecting keeps the error and moves to its selected variant.
			ChangeState(element, ErrorSelectionElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// Error look: error fill with the error stroke.
			Refresh(element, NativeMethods.ErrorFillStyle, NativeMethods.ErrorStrokeStyle);
		}

		/// <summary>
		/// Процессинг события перехода в обычное состояние.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetDefaultState(Element element)
		{
			// Clearing the error goes to the plain state; a warning replaces the error.
			ChangeState(element, DefaultElementState.Instance);
		}

		/// <summary>
		/// Процессинг события предупреждения.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetWarningState(Element element)
		{
			ChangeState(element, WarningElementState.Instance);
		}

		#endregion
	}
}
