/*
 * The normal state of an element, used as one shared instance. Its handlers move the element to
 * the matching selection, second-selection, error, warning, on, off or found state, each of which
 * is also a shared instance. Deselect, default and lost events keep the inherited empty handlers,
 * so they leave an element in this state.
 */
namespace ProgramRelayFBD.States
{
    /// <summary>
    /// Состояния элемента
    /// </summary>
    internal sealed class DefaultElementState : BaseElementState
    {
        #region Static

        private static readonly BaseElementState _instance = new DefaultElementState();

        /// <summary>
        /// Получить экземпляр обычного состояния
        /// </summary>
        public static BaseElementState Instance => _instance;
        #endregion

        #region Constructors
        
        /// <summary>
        /// Private so that Instance stays the only object of this state.
        /// </summary>
        private DefaultElementState()
        {
        }

        public override void HandleSecondSelect(Element element)
        {
            ChangeState(element, DefaultSecondSelectionElementState.Instance);
        }
        public override void HandleSelect(Element element)
        {
            ChangeState(element, DefaultSelectionElementState.Instance);
        }

        /// <summary>
        /// Обновление внешнего вида элемента
        /// </summary>
        /// <param name="element">Элемент</param>
        public override void RefreshElement(Element element)
        {
            // Null fill and stroke styles are applied to every path primitive of the element.
            Refresh(element, null, null);
        }
        

        public override void SetErrorState(Element element)
        {
            ChangeState(element, ErrorElementState.Instance);
        }

        public override void SetWarningState(Element element)
        {
            ChangeState(element, WarningElementState.Instance);
        }

        public override void TurnOnState(Element element)
        {
            ChangeState(element, TurnOnElementState.Instance);
        }

        public override void TurnOffState(Element element)
        {
            ChangeState(element, TurnOffElementState.Instance);
        }
        
        public override void SetFoundState(Element element)
        {
            ChangeState(element, FoundElementState.Instance);
        }
        #endregion
    }
}
