using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	///  Состояние элемента, который находится во включенном состоянии.
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class TurnOnElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element.
		/// </summary>
		private static readonly BaseElementState _instance = new TurnOnElementState();

		private TurnOnElementState()
		{ }

		/// <summary>
		/// Экземпляр.
		/// </summary>
		public static BaseElementState Instance { get { return _instance; } }

		#endregion
		#region Transitions from this state

		/// <summary>
		/// Процессинг события перехода в обычное состояние.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void SetDefaultState(Element element)
		{
			// Leaving "on" goes only to the plain state or to "off"; other events have no override
			// here.
			ChangeState(element, DefaultElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// On is the only state drawn with the red stroke.
			Refresh(element, null, NativeMethods.StyleRed);
		}

		/// <summary>
		/// Установка состояния "выключен" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void TurnOffState(Element element) {	ChangeState(element, TurnOffElementState.Instance);	}

		#endregion
	}
}
