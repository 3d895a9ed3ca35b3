using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
	/// <summary>
	///  Состояние элемента, который находится в выключенном состоянии.
	/// </summary>
	/// <remarks>
	/// Designed as singleton
	/// </remarks>
	internal sealed class TurnOffElementState : BaseElementState
	{
		#region Instance

		/// <summary>
		/// One shared instance serves every element.
		/// </summary>
		private static readonly BaseElementState _instance = new TurnOffElementState();

		private TurnOffElementState()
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
			// Leaving "off" goes only to the plain state or to "on"; select, deselect, error and
			// warning have no override here.
			ChangeState(element, DefaultElementState.Instance);
		}

		/// <summary>
		/// Обновление состояния элемента согласно состоянию.
		/// </summary>
		/// <param name="element">Элемент.</param>
		public override void RefreshElement(Element element)
		{
			// Off uses the same highlight stroke as second selection, with no fill.
			Refresh(element, null, NativeMethods.StyleHighlight);
		}

		/// <summary>
		/// Установка состояния "включен" элемента.
		/// </summary>
		/// <param name="element">Элемент, с которым происходит взаимодействие.</param>
		public override void TurnOnState(Element element) {	ChangeState(element, TurnOnElementState.Instance);	}

		#endregion
	}
}
