using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.States
{
    /// <summary>
    /// Состояние элемента, который находится в состоянии "обнаружен".
    /// </summary>
    /// <remarks>
    /// Designed as singleton
    /// </remarks>
    internal sealed class FoundElementState : BaseElementState
    {
        #region Instance

        /// <summary>
        /// One shared instance serves every element.
        /// </summary>
        private static readonly BaseElementState _instance = new FoundElementState();

        private FoundElementState()
        {
        }

        /// <summary>
        /// Экземпляр.
        /// </summary>
        public static BaseElementState Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Transitions from this state

        /// <summary>
        /// Обновление состояния элемента согласно состоянию.
        /// </summary>
        /// <param name="element">Элемент.</param>
        public override void RefreshElement(Element element)
        {
            // Found is drawn the same as the selected state: selection fill with the highlight
            // stroke.
            Refresh(element, NativeMethods.SelectionFillStyle, NativeMethods.StyleHighlight);
        }

        /// <summary>
        /// Установка состояния "потерян".
        /// </summary>
        /// <param name="element">Элемент.</param>
        public override void SetLostState(Element element)
        {
            // Losing the found mark returns to the plain state, the same as a plain reset.
            ChangeState(element, DefaultElementState.Instance);
        }

        /// <summary>
        /// Обработка события выбора.
        /// </summary>
        /// <param name="element">Элемент, с которым происходит взаимодействие.</param>
        public override void HandleSelect(Element element)
        {
            // Selecting a found element moves it to the ordinary selected state, so the found mark
            // is dropped.
            ChangeState(element, DefaultSelectionElementState.Instance);
        }

        /// <summary>
        /// Процессинг события перехода в обычное состояние.
        /// </summary>
        /// <param name="element">Элемент, с которым происходит взаимодействие.</param>
        public override void SetDefaultState(Element element)
        {
            ChangeState(element, DefaultElementState.Instance);
        }

        /// <summary>
        /// Процессинг события перехода в состояние "ошибка".
        /// </summary>
        /// <param name="element">Элемент, с которым происходит взаимодействие.</param>
        public override void SetErrorState(Element element)
        {
            // Error and warning go to their selected variants, as they do from the selected
            // states.
            ChangeState(element, ErrorSelectionElementState.Instance);
        }

        /// <summary>
        /// Процессинг события перехода в состояние "предупреждение".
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
            // Turning on or off also drops the found mark.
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
