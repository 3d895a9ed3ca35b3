using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	/// Состояние элемента, который находится в обычном состоянии и выбран.
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class DefaultSelectionElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element, so this state holds no per-element data;
		/// anything element-specific must live on the element.
		/// </summary>
		private static readonly BaseElementState _instance = new DefaultSelectionElementState();

		private DefaultSelectionElementState()
		{ }

		/// <summary>
		/// Экземпляр.
		/// </summary>
		public static BaseElementState Instance { get { return _instance; } }

		#endregion
		#region Transitions from this state

		/// <summary>
		/// Процессинг события вторичного выбора.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void HandleSecondSelect(Element element)
		{
			// Second selection drops the selection fill and keeps only the highlight stroke.
			ChangeState(element, DefaultSecondSelectionElementState.Instance);
		}

		/// <summary>
		/// Процессинг события снятия выделения.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void HandleDeselect(Element element)
		{
			// Deselecting returns to the plain state; error and warning selections go back to
			// their own unselected states instead.
			ChangeState(element, DefaultElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// Selected look: selection fill with the highlight stroke.
			Refresh(element, NativeMethods.SelectionFillStyle, NativeMethods.StyleHighlight);
		}

		/// <summary>
		/// Установка состояния "ошибка" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetErrorState(Element element)
		{
			// Error and warning keep the selection, so the element goes to the selected variant of
			// that state.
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
			// Turning on or off leaves selection behind; the on and off states have no deselect
			// transition.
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

		#endregion
	}
}
