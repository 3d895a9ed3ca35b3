namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Правило, которое ничего не запрещает и не разрешает.
    /// </summary>
    sealed class EmptyRule : BaseRule
    {
        #region Ctor

        /// <summary>
        ///     Конструктор.
        /// </summary>
        public EmptyRule()
            : base(null)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Выполняет проверку правила.
        /// </summary>
        /// <param name="element">Текущий элемент.</param>
        internal override void ExecuteRule(Element element)
        {
        }

        #endregion
    }
}
