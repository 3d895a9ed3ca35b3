using Owen.General.Interfaces;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Базовый класс для всех анализаторов.
    /// </summary>
    public abstract class BaseAnalyzer
    {
        /// <summary>
        ///     Выполняет анализ.
        /// </summary>
        /// <param name="builderFacade">Система сборки.</param>
        internal abstract void Analyze(IBuilderFacade builderFacade);
    }
}
