using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using System.Threading;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Правило для проверки, что элемент совместим с устройством и прошивкой.
    /// </summary>
    sealed class ExclusiveElementRule : BaseRule
    {
        #region Fields

        /// <summary>
        ///     Главная форму вью.
        /// </summary>
        private readonly IFormView _mainForm;
        
        /// <summary>
        ///     Контекст синхронизации, позволяющий синхронно проверять совместимость элементов с устройством.
        /// </summary>
        private readonly SynchronizationContext _syncContext;
        #endregion

        #region Ctor

        /// <summary>
        ///     Конструктор.
        /// </summary>
        /// <param name="mainForm">Главное окно.</param>
        /// <param name="nextRule">Следующее правило.</param>
        public ExclusiveElementRule(IFormView mainForm, BaseRule nextRule = null)
            : base(nextRule)
        {
            _mainForm = mainForm;
            // This captures the context of the constructing thread; it may be null if the rule is
            // built off the UI thread.
            _syncContext = SynchronizationContext.Current;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Выполняет проверку правила.
        /// </summary>
        /// <param name="element">Текущий элемент.</param>
        /// <exception cref="CompilerException">
        ///     Ошибка компилятора.
        /// </exception>
        internal override void ExecuteRule(Element element)
        {
            var exclusiveElement = element as IExclusiveElement;
            if (exclusiveElement == null)
                return;
            string error;
            // A mismatch with the selected device description stops the build.
            if (!exclusiveElement.CheckCompatibility(_mainForm.Presenter.GetDeviceDescription(),
                out error))
            {
                if (!string.IsNullOrEmpty(error))
                {
                    _syncContext.Post((a) =>
                    {
                        //Показывать больше одного рза нет смысла.
                        _mainForm.PopupNotifyService.ShowWarningMessageOnce(new MessageItem("<b>" + Brand.Current.AppTitle + "</b> - " +
                                    Resources.String415, error, element));
                    }, null);
                }

                throw new CompilerException(Resources.String321, new[] { element });
            }
            // A mismatch with the connected device only raises an event; the build goes on.
            if (!exclusiveElement.CheckCompatibility(_mainForm.ConnectedDescription, out error))
            {
                if (!string.IsNullOrEmpty(error))
                {
                    _syncContext.Post((a) =>
                    {
                        //Показывать больше одного рза нет смысла.
                        _mainForm.PopupNotifyService.ShowWarningMessageOnce(new MessageItem("<b>" + Brand.Current.AppTitle + "</b> - " +
                        Resources.String415, error, element));
                    }, null);
                }
                DomainEvents.RaiseWithDeferredCreation<ElementNotCompatibleWithDeviceEvent>(
                    () => new ElementNotCompatibleWithDeviceEvent(element, Resources.String36));
            }
        }

        #endregion
    }
}
