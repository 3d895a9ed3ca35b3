namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Базовый класс для правил, по которым разрешается или запрещается анализ связанных элементов. 
    /// </summary>
    abstract class BaseRule
    {
        #region Static Fields

        /// <summary>
        ///     Пустое правило. Используется если нет активных правил.
        /// </summary>
        internal static BaseRule Empty => empty;

        #endregion

        #region Обязательные переопределения

        /// <summary>
        ///     Выполняет проверку по правилу.
        /// </summary>
        /// <param name="element">Текущий элемент.</param>
        internal abstract void ExecuteRule(Element element);

        #endregion

        #region Fields

        /// <summary>
        ///     Следующее правило.
        /// </summary>
        private readonly BaseRule _nextRule;
        #endregion

        #region Ctor

        /// <summary>
        ///     Конструктор. Используется при создании пустого объекта.
        /// </summary>
        /// <param name="nextRule">Следующее правило.</param>
        protected BaseRule(BaseRule nextRule)
        {
            // Rules form a chain; a null next rule ends it.
            _nextRule = nextRule;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Выполняет проверку по данному и следующему правилу.
        /// </summary>
        /// <param name="element">Текущий элемент.</param>
        internal void Run(Element element)
        {
            // The current rule runs first; if it throws, later rules in the chain are skipped for
            // this element.
            ExecuteRule(element);
            // Recursion depth grows with the length of the chain, one frame per rule.
            _nextRule?.Run(element);
        }

        #endregion

        #region Static Fields

        /// <summary>
        ///     Пустое правило.
        /// </summary>
        private static readonly BaseRule empty = new EmptyRule();

        #endregion

    }
}
